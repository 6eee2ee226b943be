using System;
using System.Collections.Generic;
using System.Linq;
using OpenOffice;

namespace TORDENO.DataModel.Visualization {
    /// <summary>
    /// Puts the rows of a DMVDataView into a new OpenOffice Calc sheet: a header line of the column
    /// names, then one line per row; numbers go in as numbers, everything else as the text the grid
    /// shows. Needs OpenOffice's COM server (ProgID com.sun.star.ServiceManager).
    /// </summary>
    public static class DMVCalcExport {
        public static void Export(IList<DMVColumn> columns, IEnumerable<object> rows) {
            if (columns == null) throw new ArgumentNullException("columns");
            if (rows == null) throw new ArgumentNullException("rows");

            var ctx = new OOCalcGeneratorContext();
            ctx.f_service_manager = new OOServiceManager();
            ctx.f_document = new OOSpreadsheetDocument(ctx.f_service_manager.Desktop.loadComponentFromURL("private:factory/scalc", "_blank", 0));
            ctx.f_sheets = ctx.f_document.getSheets();
            ctx.f_active_sheet = new OOSpreadsheet(ctx.f_sheets.getByName(ctx.f_sheets.getElementNames().First()));
            ctx.f_col_number = columns.Count;

            ctx.f_Y = 0;
            for (ctx.f_X = 0; ctx.f_X < ctx.f_col_number; ctx.f_X++)
                ctx.f_active_sheet.getCellByPosition(ctx.f_X, ctx.f_Y).Procedure("setString", columns[ctx.f_X].Header ?? "");

            foreach (var row in rows) {
                ctx.f_Y++;
                for (ctx.f_X = 0; ctx.f_X < ctx.f_col_number; ctx.f_X++) {
                    var cell = ctx.f_active_sheet.getCellByPosition(ctx.f_X, ctx.f_Y);
                    var value = columns[ctx.f_X].GetValue(row);
                    if (IsNumber(value)) cell.Value = Convert.ToDouble(value);
                    else cell.Procedure("setString", columns[ctx.f_X].GetText(row));
                }
            }

            for (int i = 0; i < ctx.f_col_number; i++)
                ctx.f_active_sheet.Columns(i).OptimalWidth = true;
        }

        static bool IsNumber(object value) {
            return value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float;
        }
    }
}
