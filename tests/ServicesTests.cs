/*
 * Tests the Excel export and import round trip and the licence services. The Excel test exports a
 * scanned library, edits the saved workbook with ClosedXML the way a user would, and imports it
 * back into the same library. The licence tests cover the encryption round trip, how validation
 * answers built by Answer map to a status, behaviour with nothing cached, and whether the machine
 * fingerprint stays stable.
 */
using ClosedXML.Excel;
using LORVODOR.FileManager.BL;
using LORVODOR.FileManager.BL.Services;
using LORVODOR.FileManager.Entities;

namespace LORVODOR.FileManager.Tests;

public class ExcelTests
{
    [Fact]
    public void ImportingAnEditedExport_UpdatesTheMatchingBlock()
    {
        using var folder = new TempFolder();
        var path = folder.File("a.dwg");
        folder.File("b.dwg");
        var library = new FilesLibrary(folder.Root) { Extensions = [new FileExtension("dwg")] };
        library.ReloadFolders();
        library.CustomFields.Add(new Field("Finish"));
        var workbookPath = Path.Combine(folder.Root, "export.xlsx");
        var service = new FileExportImportService();

        service.ExportBlocksToExcel(workbookPath, library.Blocks, library.CustomFields);
        using (var workbook = new XLWorkbook(workbookPath))
        {
            var sheet = workbook.Worksheet("LORVODOR-Files");
            // Column 2 holds the full path, so the edits below touch only the row for a.dwg;
            // b.dwg's row is left unchanged.
            var row = sheet.Column(2).CellsUsed().First(c => c.GetString() == path).Address.RowNumber;
            sheet.Cell(row, 1).Value = "renamed";
            // Column 1 is the label and column 3 the category; the assertions tie column 6 to the
            // existing Finish field.
            sheet.Cell(row, 3).Value = "steel";
            sheet.Cell(row, 6).Value = "matt";
            // A header in row 1 that matches no custom field is a new column; the import adds it
            // as a custom field and fills that block's value.
            sheet.Cell(1, 7).Value = "Supplier";
            sheet.Cell(row, 7).Value = "ACME";
            workbook.Save();
        }
        var (updated, newColumns) = service.UpdateBlocksFromExcel(workbookPath, library);

        var block = library.Blocks.Single(b => b.FullPath == path);
        // The test expects 2 updated blocks, one for each exported row, and 1 new column for
        // Supplier.
        Assert.Equal((2, 1), (updated, newColumns));
        Assert.Equal("renamed", block.Label);
        // "steel" was not a category before the import; the import creates it in
        // library.Categories, and the block points at that same instance.
        Assert.Same(library.Categories.Single(c => c.Name == "steel"), block.Category);
        Assert.Equal(["matt", "ACME"], block.CustomFields.Select(f => f.Value));
        // Supplier is appended after Finish, and the block's values follow the same order.
        Assert.Equal(["Finish", "Supplier"], library.CustomFields.Select(f => f.Name));
    }

    [Fact]
    public void WorkbookWithoutTheFilesSheet_IsRefused()
    {
        using var folder = new TempFolder();
        var workbookPath = Path.Combine(folder.Root, "other.xlsx");
        using (var workbook = new XLWorkbook())
        {
            workbook.Worksheets.Add("Other").Cell(1, 1).Value = "Label";
            workbook.SaveAs(workbookPath);
        }

        // The only sheet is named "Other" rather than the files sheet, so the import must throw;
        // any exception type is accepted.
        Assert.ThrowsAny<Exception>(() =>
            new FileExportImportService().UpdateBlocksFromExcel(workbookPath, new FilesLibrary(folder.Root)));
    }
}

public class LicenseTests
{
    /// <summary>
    /// Builds the nested dictionary shape that ValidateLicenseResponse reads: data holds the id and
    /// an attributes map with the expiry, and meta holds valid, code and detail.
    /// </summary>
    private static Dictionary<string, object> Answer(bool valid, string code) => new()
    {
        ["data"] = new Dictionary<string, object>
        {
            ["id"] = "licence-1",
            ["attributes"] = new Dictionary<string, object> { ["expiry"] = "2030-01-02T00:00:00Z" }
        },
        ["meta"] = new Dictionary<string, object> { ["valid"] = valid, ["code"] = code, ["detail"] = "detail" }
    };

    [Fact]
    public void EncryptedText_DecryptsToItself()
    {
        IEncryptionService service = new EncryptionService();

        Assert.Equal("{\"Key\":\"ABC\"}", service.Decrypt(service.Encrypt("{\"Key\":\"ABC\"}")));
        // A service built with a different key must give a different ciphertext for the same text,
        // yet still decrypt its own output.
        IEncryptionService other = new EncryptionService("ANOTHER_SECRET_KEY_24CHR");
        Assert.NotEqual(service.Encrypt("ABC"), other.Encrypt("ABC"));
        Assert.Equal("ABC", other.Decrypt(other.Encrypt("ABC")));
    }

    [Fact]
    public void ValidateLicenseResponse_MapsTheServersAnswer()
    {
        var service = new LicenseService();

        var active = service.ValidateLicenseResponse(Answer(true, "VALID"));
        // A valid answer maps to Active and carries the id and code through unchanged.
        Assert.Equal((LicenseStatus.Active, "licence-1", "VALID"), (active.Status, active.Id, active.Code));
        // The expiry is parsed from the ISO string and compared as a UTC date.
        Assert.Equal(new DateTime(2030, 1, 2), active.Expiry?.ToUniversalTime().Date);
        foreach (var code in new[] { "FINGERPRINT_SCOPE_MISMATCH", "NO_MACHINES", "NO_MACHINE" })
            Assert.Equal(LicenseStatus.MachineNotRegistered, service.ValidateLicenseResponse(Answer(false, code)).Status);
        // Any other invalid code, such as EXPIRED, maps to Invalid.
        Assert.Equal(LicenseStatus.Invalid, service.ValidateLicenseResponse(Answer(false, "EXPIRED")).Status);
        // A null answer, or one without meta, gives Invalid rather than throwing.
        Assert.Equal(LicenseStatus.Invalid, service.ValidateLicenseResponse(null).Status);
        var withoutMeta = Answer(true, "VALID");
        withoutMeta.Remove("meta");
        Assert.Equal(LicenseStatus.Invalid, service.ValidateLicenseResponse(withoutMeta).Status);
    }

    [Fact]
    public async Task WithoutCacheOrServer_NoLicenceIsGranted()
    {
        using var folder = new TempFolder();
        var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // The configuration home points at the empty temp folder for this test only. It is
        // restored in finally, even if an assertion fails, so later tests see the original value.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder.Root);
        try
        {
            var service = new LicenseService();

            Assert.Null(service.GetLicenseData(out var cache));
            Assert.Null(cache);
            // Activating with a made-up key must fail; any exception type is accepted.
            await Assert.ThrowsAnyAsync<Exception>(() => service.ActiveDevice("TEST-KEY"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
        }
    }

    [Fact]
    public void MachineFingerprint_IsTheSameOnEveryCall()
    {
        var service = new MachineFingerprintService();

        // Two calls on the same instance must give the same fingerprint.
        Assert.Equal(service.GetMachineInfo().Fingerprint, service.GetMachineInfo().Fingerprint);
    }
}
