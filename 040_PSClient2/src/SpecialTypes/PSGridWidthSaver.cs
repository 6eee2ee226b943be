/*
 * Hides and restores grid columns and rows by switching their size between zero and a remembered
 * nonzero size, and stores those sizes in a compact binary form. PSGridColWidth and
 * PSGridRowHeight each wrap one definition, and the IsVisible property callback does the swap.
 * PSGridSaver wraps every column and row a grid has when it is constructed and looks them up by
 * position, name or definition. It writes or reads all sizes in definition order: each size is one
 * unit byte plus an eight-byte double, and each section starts with a flag and a 16-bit count.
 */
namespace PSClient2.SpecialTypes {
   using System;
   using System.Collections.Generic;
   using System.Windows;
   using System.Windows.Controls;
   using System.IO;

   /// <summary>
   /// Wraps one ColumnDefinition. A width equal to ZERO means the column is hidden, and the width
   /// it had before hiding is kept in f_sav_width.
   /// </summary>
   public sealed class PSGridColWidth : DependencyObject {
      /// <summary>
      /// Defaults to true. WPF calls the change callback only when the value actually changes, so
      /// setting the same value again never touches the column.
      /// </summary>
      public static readonly DependencyProperty IsVisibleProperty =
         DependencyProperty.Register("IsVisible", typeof(Boolean), typeof(PSGridColWidth), new PropertyMetadata(true, OnIsVisibleChanged));

      private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
         var wd = (PSGridColWidth)d;
         wd.OnIsVisibleChanged(e);
      }

      public bool IsVisible {
         get { return (bool)GetValue(IsVisibleProperty); }
         set { this.SetValue(IsVisibleProperty, value); }
      }

      public static readonly GridLength ZERO = new GridLength(0);

      private ColumnDefinition f_column;
      public ColumnDefinition Column {
         get { return f_column; }
         set {
            if (f_column != value) {
               // The field is cleared before IsVisible is set so the callback returns early and
               // leaves the incoming column's width as it is. For example, a column arriving with
               // width 0 becomes hidden, and f_sav_width keeps its previous value, which is Auto
               // if nothing was set.
               f_column = null;
               if (value != null) {
                  if (value.Width != ZERO) {
                     f_sav_width = value.Width;
                     this.IsVisible = true;
                  } else {
                     this.IsVisible = false;
                  }
               }
               f_column = value;
            }
         }
      }

      /// <summary>
      /// A column that is already zero when attached, and never gets a width set, reappears with
      /// this Auto width when it is shown.
      /// </summary>
      private GridLength f_sav_width = GridLength.Auto;

      public GridLength Width {
         // While hidden, this returns the remembered width rather than zero, so saving a hidden
         // column stores the size to restore.
         get => this.IsVisible && f_column != null ? f_column.Width : f_sav_width;
         set {
            // Zero is the hidden marker. If it were stored as the saved width, showing the column
            // later would leave it at zero.
            if (value == ZERO)
               throw new InvalidOperationException("Невозможно установить нулевую ширину столбца.");
            f_sav_width = value;
            // While hidden, only the remembered value changes, and it is applied when IsVisible
            // becomes true.
            if (this.IsVisible && f_column != null)
               f_column.Width = value;
         }
      }

      public PSGridColWidth() { }

      public PSGridColWidth(ColumnDefinition column) {
         this.Column = column;
      }

      /// <summary>
      /// Each record is nine bytes: the GridUnitType as a byte (Auto 0, Pixel 1, Star 2), then the
      /// value. For example, 2* is written as byte 2 followed by 2.0.
      /// </summary>
      public static void SaveGridLength(BinaryWriter writer, GridLength length) {
         writer.Write((byte)length.GridUnitType);
         writer.Write(length.Value);
      }

      /// <summary>
      /// Fields are read in the same order they are written. The GridLength constructor rejects
      /// negative, NaN or infinite values and undefined unit types with an exception.
      /// </summary>
      public static GridLength LoadGridLength(BinaryReader reader) {
         var u = (GridUnitType)reader.ReadByte();
         var v = reader.ReadDouble();
         return new GridLength(v, u);
      }

      public void SaveWidth(BinaryWriter writer) {
         SaveGridLength(writer, this.Width);
      }

      /// <summary>
      /// The capacity of 16 is only an initial size; the returned array holds exactly the nine
      /// written bytes.
      /// </summary>
      public byte[] SaveWidth() {
         var ms = new MemoryStream(16);
         var writer = new BinaryWriter(ms);
         this.SaveWidth(writer);
         writer.Flush();
         return ms.ToArray();
      }

      /// <summary>
      /// A stored zero width makes the Width setter throw, and the stream is left positioned after
      /// the record.
      /// </summary>
      public void LoadWidth(BinaryReader reader) {
         this.Width = LoadGridLength(reader);
      }

      /// <summary>
      /// Null data returns false and changes nothing. Data shorter than nine bytes makes
      /// BinaryReader throw EndOfStreamException.
      /// </summary>
      public bool LoadWidth(byte[] data) {
         if (data == null)
            return false;
         var reader = new BinaryReader(new MemoryStream(data, false));
         this.LoadWidth(reader);
         return true;
      }

      /// <summary>
      /// Showing restores the saved width only if the column is still at zero, so a width set
      /// directly on the column while hidden is kept. Hiding copies the current width into
      /// f_sav_width before zeroing it.
      /// </summary>
      private void OnIsVisibleChanged(DependencyPropertyChangedEventArgs e) {
         if (f_column == null)
            return;
         if (this.IsVisible) {
            if (f_column.Width == ZERO) {
               f_column.Width = f_sav_width;
            }
         } else {
            if (f_column.Width != ZERO) {
               f_sav_width = f_column.Width;
               f_column.Width = ZERO;
            }
         }
      }
   }

   /// <summary>
   /// Same behaviour as PSGridColWidth, applied to a RowDefinition's height, and it reuses
   /// PSGridColWidth's record format.
   /// </summary>
   public sealed class PSGridRowHeight : DependencyObject {
      public static readonly DependencyProperty IsVisibleProperty =
         DependencyProperty.Register("IsVisible", typeof(Boolean), typeof(PSGridRowHeight), new PropertyMetadata(true, OnIsVisibleChanged));

      private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
         var wd = (PSGridRowHeight)d;
         wd.OnIsVisibleChanged(e);
      }

      public bool IsVisible {
         get { return (bool)GetValue(IsVisibleProperty); }
         set { this.SetValue(IsVisibleProperty, value); }
      }

      public static readonly GridLength ZERO = new GridLength(0);

      /// <summary>
      /// Cleared during assignment for the same reason as f_column, so the callback does not alter
      /// the incoming row.
      /// </summary>
      private RowDefinition f_row;
      public RowDefinition Row {
         get { return f_row; }
         set {
            if (f_row != value) {
               f_row = null;
               if (value != null) {
                  if (value.Height != ZERO) {
                     f_sav_height = value.Height;
                     this.IsVisible = true;
                  } else {
                     this.IsVisible = false;
                  }
               }
               f_row = value;
            }
         }
      }

      private GridLength f_sav_height = GridLength.Auto;

      public GridLength Height {
         get => this.IsVisible && f_row != null ? f_row.Height : f_sav_height;
         set {
            if (value == ZERO)
               throw new InvalidOperationException("Невозможно установить нулевую ширину столбца.");
            f_sav_height = value;
            if (this.IsVisible && f_row != null)
               f_row.Height = value;
         }
      }

      public PSGridRowHeight() { }

      public PSGridRowHeight(RowDefinition row) {
         this.Row = row;
      }

      public void SaveHeight(BinaryWriter writer) {
         PSGridColWidth.SaveGridLength(writer, this.Height);
      }

      /// <summary>
      /// Produces the same nine-byte record that SaveHeight(BinaryWriter) writes.
      /// </summary>
      public byte[] SaveHeight(bool save_actual_star) {
         var ms = new MemoryStream(16);
         var writer = new BinaryWriter(ms);
         this.SaveHeight(writer);
         writer.Flush();
         return ms.ToArray();
      }

      public void LoadHeight(BinaryReader reader) {
         this.Height = PSGridColWidth.LoadGridLength(reader);
      }

      public bool LoadHeight(byte[] data) {
         if (data == null)
            return false;
         var reader = new BinaryReader(new MemoryStream(data, false));
         this.LoadHeight(reader);
         return true;
      }

      /// <summary>
      /// Mirrors the column logic: showing restores only a zero height, and hiding saves the height
      /// before zeroing it.
      /// </summary>
      private void OnIsVisibleChanged(DependencyPropertyChangedEventArgs e) {
         if (f_row == null)
            return;
         if (this.IsVisible) {
            if (f_row.Height == ZERO) {
               f_row.Height = f_sav_height;
            }
         } else {
            if (f_row.Height != ZERO) {
               f_sav_height = f_row.Height;
               f_row.Height = ZERO;
            }
         }
      }
   }

   /// <summary>
   /// Takes a snapshot of the grid's definitions at construction. Definitions added to or removed
   /// from the grid later are not tracked.
   /// </summary>
   public sealed class PSGridSaver {
      public Grid Grid { get; private set; }
      /// <summary>
      /// This flag and AreRowsSaved decide whether Save writes each section's records and whether
      /// Load applies the records it reads.
      /// </summary>
      public bool AreColumnsSaved { get; set; }
      public bool AreRowsSaved { get; set; }

      List<PSGridColWidth> f_widths;
      Dictionary<string, PSGridColWidth> f_widths_by_name;
      Dictionary<ColumnDefinition, PSGridColWidth> f_widths_by_col;

      List<PSGridRowHeight> f_heights;
      Dictionary<string, PSGridRowHeight> f_heights_by_name;
      Dictionary<RowDefinition, PSGridRowHeight> f_heights_by_row;

      public PSGridSaver(Grid grid, bool are_columns_saved = true, bool are_rows_saved = true) {
         if (grid == null)
            throw new ArgumentOutOfRangeException(nameof(grid));
         this.Grid = grid;
         this.AreColumnsSaved = are_columns_saved;
         this.AreRowsSaved = are_rows_saved;
         f_widths = new List<PSGridColWidth>(this.Grid.ColumnDefinitions.Count);
         f_widths_by_name = new Dictionary<string, PSGridColWidth>(this.Grid.ColumnDefinitions.Count);
         f_widths_by_col = new Dictionary<ColumnDefinition, PSGridColWidth>(this.Grid.ColumnDefinitions.Count);
         // Each wrapper reads the column's current width, so a zero-width column starts out
         // hidden. If two columns share a name, the later one wins the name lookup, but both
         // remain reachable by index and by definition.
         foreach (var i in this.Grid.ColumnDefinitions) {
            var w = new PSGridColWidth(i);
            f_widths.Add(w);
            if (!string.IsNullOrEmpty(i.Name))
               f_widths_by_name[i.Name] = w;
            f_widths_by_col[i] = w;
         }
         f_heights = new List<PSGridRowHeight>(this.Grid.RowDefinitions.Count);
         f_heights_by_name = new Dictionary<string, PSGridRowHeight>(this.Grid.RowDefinitions.Count);
         f_heights_by_row = new Dictionary<RowDefinition, PSGridRowHeight>(this.Grid.RowDefinitions.Count);
         // Rows are wrapped the same way, with names and definitions mapped to their wrappers.
         foreach (var i in this.Grid.RowDefinitions) {
            var h = new PSGridRowHeight(i);
            f_heights.Add(h);
            if (!string.IsNullOrEmpty(i.Name))
               f_heights_by_name[i.Name] = h;
            f_heights_by_row[i] = h;
         }
      }

      /// <summary>
      /// An index outside the columns present at construction throws ArgumentOutOfRangeException
      /// from the list.
      /// </summary>
      public PSGridColWidth GetCol(int index) {
         return f_widths[index];
      }

      /// <summary>
      /// Only names that were non-empty when the saver was built can be found. Columns named
      /// afterwards are missing from this lookup.
      /// </summary>
      public PSGridColWidth GetCol(string name) {
         if (name == null)
            throw new ArgumentNullException(nameof(name));
         PSGridColWidth w;
         if (!f_widths_by_name.TryGetValue(name, out w))
            throw new KeyNotFoundException(string.Format("PSGridSaver: Не найден столбец {0}.", name));
         return w;
      }

      public PSGridColWidth GetCol(ColumnDefinition col) {
         if (col == null)
            throw new ArgumentNullException(nameof(col));
         PSGridColWidth w;
         if (!f_widths_by_col.TryGetValue(col, out w))
            throw new KeyNotFoundException("PSGridSaver: Столбец не принадлежит этому объекту.");
         return w;
      }

      public PSGridRowHeight GetRow(int index) {
         return f_heights[index];
      }

      public PSGridRowHeight GetRow(string name) {
         if (name == null)
            throw new ArgumentNullException(nameof(name));
         PSGridRowHeight h;
         if (!f_heights_by_name.TryGetValue(name, out h))
            throw new KeyNotFoundException(string.Format("PSGridSaver: Не найден столбец {0}.", name));
         return h;
      }

      public PSGridRowHeight GetRow(RowDefinition row) {
         if (row == null)
            throw new ArgumentNullException(nameof(row));
         PSGridRowHeight h;
         if (!f_heights_by_row.TryGetValue(row, out h))
            throw new KeyNotFoundException("PSGridSaver: Столбец не принадлежит этому объекту.");
         return h;
      }

      /// <summary>
      /// Layout: a bool, then, if it is true, a ushort count and one nine-byte record per column,
      /// then the same for rows. For example, three columns with rows disabled gives 1 + 2 + 27 + 1
      /// = 31 bytes.
      /// </summary>
      public void Save(BinaryWriter writer) {
         writer.Write(this.AreColumnsSaved);
         if (this.AreColumnsSaved) {
            writer.Write((ushort)f_widths.Count);
            foreach (var w in f_widths)
               w.SaveWidth(writer);
         }
         writer.Write(this.AreRowsSaved);
         if (this.AreRowsSaved) {
            writer.Write((ushort)f_heights.Count);
            foreach (var h in f_heights)
               h.SaveHeight(writer);
         }
      }

      public byte[] Save() {
         var ms = new MemoryStream();
         var writer = new BinaryWriter(ms);
         this.Save(writer);
         writer.Flush();
         return ms.ToArray();
      }

      /// <summary>
      /// Records are matched by position. A record beyond the current count, or any record in a
      /// section this instance does not load, is read into a dummy so the stream stays aligned. For
      /// example, four saved columns on a three-column grid send the fourth to the dummy, and two
      /// saved columns leave the third column unchanged.
      /// </summary>
      public void Load(BinaryReader reader) {
         // The dummy has no column, so loading into it only changes its own saved width. It still
         // throws if a stored width is zero.
         var col_dummy = new PSGridColWidth();
         var area_cols_saved = reader.ReadBoolean();
         if (area_cols_saved) {
            var cnt = (int)reader.ReadUInt16();
            for (var i = 0; i < cnt; i++) {
               if (i < f_widths.Count && this.AreColumnsSaved)
                  f_widths[i].LoadWidth(reader);
               else
                  col_dummy.LoadWidth(reader);
            }
         }
         var row_dummy = new PSGridRowHeight();
         // The saved flag is read from the data even when AreRowsSaved is false, because the
         // record count and records must be consumed in either case.
         var are_rows_saved = reader.ReadBoolean();
         if (are_rows_saved) {
            var cnt = (int)reader.ReadUInt16();
            for (var i = 0; i < cnt; i++) {
               if (i < f_heights.Count && this.AreRowsSaved)
                  f_heights[i].LoadHeight(reader);
               else
                  row_dummy.LoadHeight(reader);
            }
         }
      }

      /// <summary>
      /// Null or empty data returns false without reading. Otherwise any read or validation
      /// exception propagates, and columns loaded before the failure keep their new widths.
      /// </summary>
      public bool Load(byte[] data) {
         if (data == null || data.Length == 0)
            return false;
         var reader = new BinaryReader(new MemoryStream(data, false));
         this.Load(reader);
         return true;
      }
   }
}
