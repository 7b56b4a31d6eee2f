/*
 * Moves block metadata between a library and an Excel workbook. Export writes one sheet with one
 * row per block: five fixed columns (label, full path, category, two subcategories), then one
 * column per custom field. Import reads that sheet back and matches rows to blocks by full path.
 * It updates labels, categories and custom-field values in place, and creates library categories
 * and fields for names it has not seen. The full-path column is the join key, so export locks it
 * against editing.
 */
using ClosedXML.Excel;
using LORVODOR.FileManager.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace LORVODOR.FileManager.BL.Services
{
    public class FileExportImportService
    {
        // Export to Excel with expanded columns
        public void ExportBlocksToExcel(string filePath, List<Block> blocks, List<Field> customFields)
        {
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("LORVODOR-Files");
            // Define column headers
            var headers = new List<string> { "Label", "Full Path", "Category", "SubCategory1", "SubCategory2" };
            // This column order fixes the layout that import relies on: custom fields start at
            // column 6, in the order of customFields.
            headers.AddRange(customFields.Select(f => f.Name).ToList());

            // Apply headers
            for (int col = 0; col < headers.Count; col++)
            {
                var cell = worksheet.Cell(1, col + 1);
                cell.Value = headers[col];
                cell.Style.Font.Bold = true;
                cell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                cell.Style.Fill.BackgroundColor = col >= 5 ? XLColor.LightSteelBlue : XLColor.Gray;
            }

            // Write block data
            for (int row = 0; row < blocks.Count; row++)
            {
                var block = blocks[row];
                int rowIndex = row + 2;

                worksheet.Cell(rowIndex, 1).Value = block.Label;
                worksheet.Cell(rowIndex, 2).Value = block.FullPath;
                worksheet.Cell(rowIndex, 3).Value = block.Category?.Name;
                worksheet.Cell(rowIndex, 4).Value = block.SubCategory1?.Name;
                worksheet.Cell(rowIndex, 5).Value = block.SubCategory2?.Name;

                // Write Custom Fields
                for (int col = 0; col < customFields.Count; col++)
                {
                    var columnField = customFields[col]; // Correct field based on column index
                    // A block's value is found by matching its field's Tag name to the column's
                    // field name; when none matches, the cell is written empty.
                    var matchingField = block.CustomFields.FirstOrDefault(f => f.Tag?.Name == columnField.Name);
                    worksheet.Cell(rowIndex, 6 + col).Value = matchingField?.Value ?? "";
                }

                // Apply alternating row colors
                if (row % 2 == 0)
                {
                    // Zero-based even indexes, that is Excel rows 2, 4, 6 and so on, are shaded.
                    worksheet.Row(rowIndex).Style.Fill.BackgroundColor = XLColor.LightGray;
                }
            }

            // Auto-fit columns & prevent widening FullPath
            worksheet.Columns().AdjustToContents();
            // After auto-fit, the path column is capped at 100 so long paths don't stretch it; the
            // loop below then widens any column narrower than 10.
            worksheet.Column(2).Width = Math.Min(worksheet.Column(2).Width, 100);

            // Minimum width for better visibility
            foreach (var column in worksheet.Columns())
            {
                column.Width = Math.Max(column.Width, 10);
            }

            // Allow editing all columns except FullPath
            worksheet.Cells().Style.Protection.Locked = false;
            // Cells in a protected sheet are locked by default, so everything is unlocked first
            // and only column 2 is locked again; swapping these two lines would leave the path
            // column editable.
            worksheet.Column(2).Style.Protection.Locked = true;

            worksheet.Protect(XLSheetProtectionElements.Everything); // Enable protection while allowing editing

            // Add borders
            var range = worksheet.RangeUsed();
            if (range != null)
            {
                range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                range.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
            }

            workbook.SaveAs(filePath);
        }

        // Import from Excel
        public (int UpdatedCount, int NewFieldCount) UpdateBlocksFromExcel(string filePath, FilesLibrary library)
        {
            int updatedCount = 0;
            int newFieldCount = 0;
            using var workbook = new XLWorkbook(filePath);
            var worksheet = workbook.Worksheet("LORVODOR-Files") ?? throw new FormatException("Invalid Excel format: Missing 'LORVODOR-Files' sheet.");
            var blocks = library.Blocks;
            var rows = worksheet.RangeUsed().RowsUsed().Skip(1); // Skip header row
            var headers = worksheet.Row(1).CellsUsed().Select(c => c.GetString()).ToList();

            if (headers.Count < 5) // Ensure at least Label, Path, Category, SubCategory1, SubCategory2 exist
                throw new FormatException("Invalid Excel format: Missing required columns.");

            // Ensure custom fields exist
            var existingFields = new HashSet<string>(library.CustomFields.Select(f => f.Name));
            // Header names from the sixth on are custom fields; each one not already among the
            // library's field names is added to the library and counted as new.
            foreach (var header in headers.Skip(5))
            {
                if (!existingFields.Contains(header))
                {
                    var newField = new Field(header);
                    library.CustomFields.Add(newField);
                    newFieldCount++;
                }
            }

            // Process rows
            foreach (var row in rows)
            {
                // A row whose path matches no block is skipped and not counted; when several
                // blocks share a path, the first one is updated.
                string fullPath = row.Cell(2).GetString(); // FullPath is unique ID
                var block = blocks.FirstOrDefault(b => b.FullPath == fullPath);

                if (block != null)
                {
                    // Update block details
                    block.Label = row.Cell(1).GetString();
                    // Category cells go through GetOrCreateCategory, so a blank cell clears the
                    // category and an unknown name adds a new entry to the library list.
                    block.Category = GetOrCreateCategory(library.Categories, row.Cell(3).GetString());
                    block.SubCategory1 = GetOrCreateCategory(library.SubCategories1, row.Cell(4).GetString());
                    block.SubCategory2 = GetOrCreateCategory(library.SubCategories2, row.Cell(5).GetString());

                    // Update Custom Fields
                    for (int i = 5; i < headers.Count; i++)
                    {
                        // Header index i maps to column i + 1 because headers are zero-based and
                        // cells one-based; for example header 5, the first custom field, is in
                        // column 6.
                        string value = row.Cell(i + 1).GetString();
                        // A blank cell adds nothing to a block that lacks the field, but it sets
                        // an existing field's value to empty.
                        if (!string.IsNullOrEmpty(value) || block.CustomFields.Any(f => f.Tag?.Name == headers[i])) // an emptied cell clears the value
                        {
                            var existingField = block.CustomFields.FirstOrDefault(f => f.Tag?.Name == headers[i]);
                            if (existingField != null)
                            {
                                existingField.Value = value; // Update existing
                            }
                            else
                            {
                                // The field is looked up by name in the library, which by now
                                // includes any field created in the header loop above.
                                var field = library.CustomFields.FirstOrDefault(f => f.Name == headers[i]);
                                if (field != null)
                                {
                                    block.CustomFields.Add(new CustomField(field, value));
                                }
                            }
                        }
                    }
                    // Every matched row is counted, whether or not any value changed.
                    updatedCount++;
                }
            }
            return (updatedCount, newFieldCount);
        }

        // Utility function to find or create a category
        private Field? GetOrCreateCategory(List<Field> categories, string categoryName)
        {
            // Empty or whitespace-only names give null. Otherwise the list is searched by exact,
            // case-sensitive name, and a new Field is appended when none matches, so the caller's
            // list grows.
            if (string.IsNullOrWhiteSpace(categoryName)) return null;
            var existingCategory = categories.FirstOrDefault(c => c.Name == categoryName);
            if (existingCategory != null) return existingCategory;

            var newCategory = new Field(categoryName);
            categories.Add(newCategory);
            return newCategory;
        }
    }
}
