namespace LORVODOR.FileManager.GUI.BlockInfo;

/// <summary>
/// Interaction logic for BlockInfoView.xaml
/// </summary>
public partial class BlockInfoView
{
    public BlockInfoView()
    {
        InitializeComponent();
    }
}
