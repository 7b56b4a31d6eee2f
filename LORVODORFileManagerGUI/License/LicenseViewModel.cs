/*
 * Drives the license dialog: the user enters a key, and activation is enabled only while the key
 * is non-empty. Activation asks LicenseService to activate the device. On an active result it
 * confirms, sets the dialog result and closes the owning window. It reports the service's result
 * text and expiry, or an exception message, through bindable properties. Other commands open trial
 * and purchase pages or close the window.
 */
using LORVODOR.FileManager.BL.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;

namespace LORVODOR.FileManager.GUI.License;

public partial class LicenseViewModel : ObservableObject
{
    private readonly LicenseService _licenseService;
    private readonly Window _parentWindow;

    /// <summary>
    /// Each change to the key makes ActivateLicenseCommand re-check HasValidActivationKey, so the
    /// button enables as soon as text is typed.
    /// </summary>
    [ObservableProperty] 
    [NotifyCanExecuteChangedFor(nameof(ActivateLicenseCommand))]
    private string _licenseKey = string.Empty;

    [ObservableProperty]
    private string _licenseStatus;
    
    [ObservableProperty]
    private string _expiryDate = string.Empty;

    /// <summary>
    /// Empty or null key keeps the activate command disabled.
    /// </summary>
    private bool HasValidActivationKey => !string.IsNullOrEmpty(LicenseKey);

    public LicenseViewModel(Window parentWindow, string status)
    {
        _licenseService = new LicenseService();
        _parentWindow = parentWindow;
        _licenseStatus = status ?? string.Empty;
    }

    [RelayCommand(CanExecute = nameof(HasValidActivationKey))]
    private async Task ActivateLicense()
    {
        try
        {
            // A thrown exception skips everything below and lands in the catch, so status shows
            // the exception message instead.
            var result = await _licenseService.ActiveDevice(LicenseKey);

            // Handle Success Case explicitly
            if (result != null && result.Status == BL.LicenseStatus.Active)
            {
                string message = "License activation successful! ";
                // For example, an expiry shows as a short date such as 3/1/2026. A null expiry is
                // treated as a perpetual license.
                if (result.Expiry != null)
                    message += $"This license is now active and will remain valid until {result.Expiry:d}.";
                else
                    message += "This is a perpetual license.";

                MessageBox.Show(_parentWindow, message, "Activation Successful", MessageBoxButton.OK,
                    MessageBoxImage.Information);

                // The dialog result tells the caller that activation succeeded.
                _parentWindow.DialogResult = true;
                _parentWindow.Close();
            }

            // Runs for every outcome, including success. A null result clears the status and
            // expiry to null.
            LicenseStatus = result?.Result;

            // Uses the default DateTime format, unlike the short date in the success message.
            ExpiryDate = result?.Expiry?.ToString();
        }
        catch (Exception ex)
        {
            LicenseStatus = ex.Message;
            return;
        }
    }

    [RelayCommand]
    private void RequestTrial()
    {
        WebLinksService.OpenUrl("https://vendor.example/trial/");
    }

    [RelayCommand]
    private void PurchaseLicense()
    {
        WebLinksService.OpenUrl("https://vendor-billing.example/hosted_pages/checkout?subscription_items%5Bitem_price_id%5D%5B0%5D=CESFM-Full-License-USD-Yearly&subscription_items%5Bquantity%5D%5B0%5D=1&subscription_items%5Bitem_price_id%5D%5B1%5D=Seats-USD-Yearly&subscription_items%5Bquantity%5D%5B1%5D=1&layout=full_page");
    }

    [RelayCommand]
    private void CloseWindow()
    {
        _parentWindow.Close();
    }
}
