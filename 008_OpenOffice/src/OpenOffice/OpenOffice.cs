/*
 * Wraps OpenOffice automation objects, reached through COM late binding, in typed .NET classes.
 * OOInvoker holds one object with its runtime type and turns each call into Type.InvokeMember:
 * methods through Procedure or Function, properties through GetProperty and SetProperty, with
 * generic forms converting results via Convert.ChangeType. OOServiceManager starts the chain by
 * creating the service manager from its ProgID and then the desktop through it. Documents, sheets,
 * ranges, cells, rows, columns and property sets are reached by passing each returned object to a
 * new wrapper's constructor. Getters that return remote data ask the object on every read instead
 * of caching.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;

namespace OpenOffice
{
	/// <summary>
	/// Base for every wrapper; subclasses only choose member names and argument shapes, while all
	/// dispatch and exception handling happen here.
	/// </summary>
	public class OOInvoker
	{
		/// <summary>
		/// Captured once in the constructor from the wrapped object, so a null object makes the
		/// constructor throw before any call is attempted.
		/// </summary>
		private Type f_type;
		private object f_object;
		public object ContainedObject { get { return f_object; } }

		public OOInvoker(object obj) {
			f_object = obj;
			f_type   = f_object.GetType();
		}
		/// <summary>
		/// IgnoreReturn discards any result; a TargetInvocationException is unwrapped so the caller
		/// sees the exception the remote method raised, not the reflection wrapper.
		/// </summary>
		public void Procedure(string name, params object[] args) {
			try {
				f_type.InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.IgnoreReturn, null, f_object, args);
			}
			catch (TargetInvocationException ex) {
				throw ex.InnerException;
			}
		}
		/// <summary>
		/// Unlike Procedure, GetProperty and SetProperty, which rethrow the inner exception itself,
		/// this turns the inner exception's full text into an EOO; only TargetInvocationException
		/// is translated, anything else passes through unchanged.
		/// </summary>
		public object Function(string name, params object[] args) {
			try {
				return f_type.InvokeMember(name, BindingFlags.InvokeMethod, null, f_object, args);
			}
			catch (TargetInvocationException ex) {
				throw new EOO(ex.InnerException.ToString());
			}
		}
		/// <summary>
		/// Convert.ChangeType turns, for example, a boxed double from getValue into T; a null
		/// result is returned as null for reference types but throws InvalidCastException for value
		/// types such as bool or int.
		/// </summary>
		public T Function<T>(string name, params object[] args) {
			return (T)Convert.ChangeType(Function(name, args), typeof(T));
		}
		/// <summary>
		/// Extra args make an indexed property read, as OOSpreadsheet.Columns does with a column
		/// index.
		/// </summary>
		public object GetProperty(string name, params object[] args) {
			try {
				return f_type.InvokeMember(name, BindingFlags.GetProperty, null, f_object, args);
			}
			catch (TargetInvocationException ex) {
				throw ex.InnerException;
			}
		}
		public T GetProperty<T>(string name) {
			return (T)Convert.ChangeType(GetProperty(name), typeof(T));
		}
		public void SetProperty(string name, object value) {
			try {
				f_type.InvokeMember(name, BindingFlags.SetProperty, null, f_object, new object[] { value });
			}
			catch (TargetInvocationException ex) {
				throw ex.InnerException;
			}
		}
		/// <summary>
		/// Builds a second wrapper of type T around the same object; T must have a constructor
		/// taking one object, otherwise Activator throws, and nothing checks that the object
		/// supports T's members.
		/// </summary>
		public T Cast<T>() where T : OOInvoker {
			return (T)Activator.CreateInstance(typeof(T), new object[] { f_object });
		}
	}

	public class OOServiceManager : OOInvoker
	{
		public OOCoreReflection CoreReflection { get; private set; }
		public OODesktop        Desktop        { get; private set; }

		/// <summary>
		/// The base constructor runs first, so Function is usable here; the ProgID lookup throws
		/// when the service manager is not registered, and CoreReflection and Desktop are created
		/// eagerly and kept for the manager's lifetime.
		/// </summary>
		public OOServiceManager() : base(Activator.CreateInstance(Type.GetTypeFromProgID("com.sun.star.ServiceManager", true)))
		{
			CoreReflection = new OOCoreReflection(createInstance("com.sun.star.reflection.CoreReflection"));
			Desktop        = new OODesktop       (createInstance("com.sun.star.frame.Desktop"));
		}
		/// <summary>
		/// A null result from createInstance is turned into an EOO naming the requested id, so
		/// callers never receive null.
		/// </summary>
		public object createInstance(string id) {
			object obj = Function("createInstance", id);
			if (obj == null)
				throw new EOO("OOServiceManager: Ошибка создания службы {0}.", id);
			return obj;
		}
		public object GetStruct(string name) {
			return Function("Bridge_GetStruct", name);
		}
		/// <summary>
		/// T must carry exactly one OOStructAttribute declared on T itself, since the lookup
		/// ignores inherited attributes; its type name goes to Bridge_GetStruct and the resulting
		/// struct object is handed to T's one-object constructor.
		/// </summary>
		public T GetStruct<T>() where T : OOInvoker {
			Type          t = typeof(T);
			object[]      a = t.GetCustomAttributes(typeof(OOStructAttribute), false);
			if (a.Length != 1)
				throw new EOO("Ошибка создания структурнуго типа {0}: В определении класса должен быть указан аттрибут OOStructAttribute.");
			OOStructAttribute oOStruct  = (OOStructAttribute)a[0];
			object            uno_struct = Function("Bridge_GetStruct", oOStruct.UNOTypeName);
			return (T)Activator.CreateInstance(t, new object[] { uno_struct });
		}
	}

	public sealed class OOCoreReflection : OOInvoker
	{
		public OOCoreReflection(object obj) : base(obj)
		{
		}
	}

	public sealed class OODesktop : OOInvoker
	{
		public OODesktop(object obj) : base(obj)
		{
		}
		/// <summary>
		/// The params array travels as a single fourth argument, so the remote method receives one
		/// array of arguments rather than separate values.
		/// </summary>
		public object loadComponentFromURL(string URL, string TargetFrameName, int SearchFlags, params object[] Arguments) {
			return Function("loadComponentFromURL", URL, TargetFrameName, SearchFlags, Arguments);
		}
	}

	public class OODocument : OOInvoker
	{
		public OODocument(object obj) : base(obj)
		{
		}
		public bool hasLocation { get { return GetProperty<bool> ("hasLocation"); } }
		public string getLocation() {
			return Function<string>("getLocation");
		}
		public bool isReadonly { get { return GetProperty<bool> ("isReadonly"); } }

		/// <summary>
		/// Passes false as the only argument and ignores whatever close returns.
		/// </summary>
		public void close() {
			Function("close", false);
		}
		public void store() {
			Procedure("store");
		}
		/// <summary>
		/// As in loadComponentFromURL, Arguments is forwarded as one array argument after the URL;
		/// storeToURL below does the same.
		/// </summary>
		public void storeAsURL(string URL, params object[] Arguments) {
			Procedure("storeAsURL", URL, Arguments);
		}
		public void storeToURL(string URL, params object[] Arguments) {
			Procedure("storeToURL", URL, Arguments);
		}
		public string URL {
			get {
				return Function<string>("getURL");
			}
			set {
				Procedure("setURL", value);
			}
		}
	}

	public class OOSpreadsheetDocument : OODocument
	{
		public OOSpreadsheetDocument(object obj) : base(obj)
		{
		}
		public OOSpreadsheets getSheets() {
			return new OOSpreadsheets(Function("getSheets"));
		}
	}

	public class OOElementAccess : OOInvoker
	{
		public OOElementAccess(object obj) : base(obj)
		{
		}
		public bool hasElements { get { return GetProperty<bool> ("hasElements"); } }
	}

	public class OONameAccess : OOElementAccess
	{
		public OONameAccess(object obj) : base(obj)
		{
		}
		public object getByName(string name) {
			return Function("getByName", name);
		}
		public IEnumerable<string> getElementNames() {
			// The getElementNames call happens immediately, but ToString on each name runs only as
			// the sequence is enumerated.
			return ((object[])Function("getElementNames")).Select(i => i.ToString());
		}
		public bool hasByName(string name) {
			return Function<bool>("hasByName", name);
		}
	}

	public class OOIndexAccess : OOElementAccess
	{
		public OOIndexAccess(object obj) : base(obj)
		{
		}
		/// <summary>
		/// Each read asks the object again, so a loop bound taken from Count follows rows or
		/// columns inserted meanwhile.
		/// </summary>
		public int Count { get { return Function<int>("getCount"); } }
		public object this[int index] {
			get {
				return Function("getByIndex", index);
			}
		}
	}

	public class OONameReplace : OONameAccess
	{
		public OONameReplace(object obj) : base(obj)
		{
		}
	}

	public class OONameContainer : OONameReplace
	{
		public OONameContainer(object obj) : base(obj)
		{
		}
		public void insertByName(string name, object obj) {
			Procedure("insertByName", name, obj);
		}
		public void removeByName(string name) {
			Procedure("removeByName", name);
		}
	}

	public class OOSpreadsheets : OONameContainer
	{
		public OOSpreadsheets(object obj) : base(obj)
		{
		}
		public void insertNewByName(string name, short position) {
			Procedure("insertNewByName", name, position);
		}
	}

	public class OOCell : OOInvoker
	{
		/// <summary>
		/// Wraps the same object as the cell itself, so formatting is read and written on the cell
		/// directly; OOCellRange does the same.
		/// </summary>
		private OOCellProperties f_cell_properties;
		public OOCell(object obj) : base(obj)
		{
			f_cell_properties = new OOCellProperties(obj);
		}
		public string Formula {
			get {
				return Function<string> ("getFormula");
			}
			set {
				Procedure ("setFormula", value);
			}
		}
		public double Value {
			get {
				return Function<double> ("getValue");
			}
			set {
				Procedure ("setValue", value);
			}
		}
		public OOCellProperties CellProperties { get { return f_cell_properties; } }
	}

	public class OOCellRange : OOInvoker
	{
		private OOCellProperties f_cell_properties;

		public OOCellRange(object obj) : base(obj) {
			f_cell_properties = new OOCellProperties(obj);
		}
		public OOCell getCellByPosition(int column, int row) {
			return new OOCell(Function("getCellByPosition", column, row));
		}
		public OOCellRange getCellRangeByPosition(int left, int top, int right, int bottom) {
			return new OOCellRange(Function("getCellRangeByPosition", left, top, right, bottom));
		}
		public OOCellRange getCellRangeByName(string aRange) {
			return new OOCellRange(Function("getCellRangeByName", aRange));
		}
		public OOCellProperties CellProperties { get { return f_cell_properties; } }
		public void merge(bool do_merge) {
			Procedure("merge", do_merge);
		}
		public bool IsMerged { get { return Function<bool> ("getIsMerged"); } }
		public OOTableColumns Columns { get { return new OOTableColumns(Function("getColumns")); } }
		public OOTableRows    Rows    { get { return new OOTableRows(Function("getRows")); } }
		/// <summary>
		/// The outer array becomes the second index and each inner array the first: for 2 inner
		/// arrays of 3 items the result is [3, 2] and result[2, 1] is outer[1][2]. Height comes
		/// from the first inner array, so an empty outer array throws at columns[0].
		/// </summary>
		public object[,] DataArray {
			get {
				object[] columns = (object[])Function("getDataArray");
				int      width   = columns.Length;
				int      height  = ((object[])columns[0]).Length;
				object[,] result = new object[height, width];
				for (int i = 0; i < width; i++) {
					object[] row = (object[])columns[i];
					for (int j = 0; j < height; j++)
						result[j, i] = row[j];
				}
				return result;
			}
			// The value is converted back to the outer/inner array layout the getter reads.
			set {
				// For a [3, 2] value this builds 2 inner arrays of 3 items each; the cast to
				// object keeps the outer array from being spread as the params list.
				int       height  = value.GetLength(0);
				int       width   = value.GetLength(1);
				object[]  columns = new object[width];
				for (int i = 0; i < width; i++) {
					object[] row = new object[height];
					for (int j = 0; j < height; j++)
						row[j] = value[j, i];
					columns[i] = row;
				}
				Procedure("setDataArray", (object)columns);
			}
		}
	}

	public class OOTableColumns : OOIndexAccess
	{
		private OOPropertySet f_props;
		public OOPropertySet Properties { get { return f_props; } }
		public OOTableColumns(object obj) : base(obj)
		{
			f_props = new OOPropertySet(obj);
		}
		/// <summary>
		/// Inserts nCount entries starting at nIndex; removeByIndex takes the same pair, and
		/// OOTableRows repeats both.
		/// </summary>
		public void insertByIndex(int nIndex, int nCount) {
			Procedure("insertByIndex", nIndex, nCount);
		}
		public void removeByIndex(int nIndex, int nCount) {
			Procedure("removeByIndex", nIndex, nCount);
		}
	}

	public sealed class OOPropertyInfo : OOInvoker
	{
		//Name, Handle, Type, Attributes
		public OOPropertyInfo(object obj) : base(obj)
		{
		}
		public string Name       { get { return GetProperty<string>("Name"); } }
		public long   Handle     { get { return GetProperty<long>("Handle"); } }
		public object Type       { get { return GetProperty("Type"); } }
		public short  Attributes { get { return GetProperty<short>("Attributes"); } }
	}

	public sealed class OOPropertySetInfo : OOInvoker, IEnumerable<OOPropertyInfo>
	{
		public OOPropertySetInfo(object obj) : base(obj)
		{
		}
		/// <summary>
		/// Each lookup makes a new OOPropertyInfo around the object returned by getPropertyByName.
		/// </summary>
		public OOPropertyInfo this[string index] {
			get {
				return new OOPropertyInfo(Function("getPropertyByName", index));
			}
		}
		public bool Exists(string name) {
			return Function<bool>("hasPropertyByName", name);
		}
		/// <summary>
		/// Every enumeration calls getProperties afresh and wraps each entry; the non-generic
		/// version below does the same.
		/// </summary>
		public IEnumerator<OOPropertyInfo> GetEnumerator() {
			return ((object[])Function("getProperties")).Select(i => new OOPropertyInfo(i)).GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return ((object[])Function("getProperties")).Select(i => new OOPropertyInfo(i)).GetEnumerator();
		}
	}

	public class OOTableRows : OOIndexAccess
	{
		private OOPropertySet f_props;
		public OOPropertySet Properties { get { return f_props; } }
		public OOTableRows(object obj) : base(obj)
		{
			f_props = new OOPropertySet(obj);
		}
		public void insertByIndex(int nIndex, int nCount) {
			Procedure("insertByIndex", nIndex, nCount);
		}
		public void removeByIndex(int nIndex, int nCount) {
			Procedure("removeByIndex", nIndex, nCount);
		}
	}

	public class OOPropertySet : OOInvoker
	{
		public OOPropertySet(object obj) : base(obj)
		{
		}
		public object this[string index] {
			get {
				return Function("getPropertyValue", index);
			}
			set {
				Procedure("setPropertyValue", index, value);
			}
		}
		/// <summary>
		/// A new info wrapper is fetched on each access rather than stored.
		/// </summary>
		public OOPropertySetInfo Info { get { return new OOPropertySetInfo(Function("getPropertySetInfo")); } }
	}

	public class OOSheetCellRange : OOCellRange
	{
		public OOSheetCellRange(object obj) : base(obj)
		{
		}
		public OOSpreadsheet getSpreadsheet() {
			return new OOSpreadsheet(Function("getSpreadsheet"));
		}
	}

	public class OOColumn : OOInvoker
	{
		public bool OptimalWidth {
			get {
				return GetProperty<bool> ("OptimalWidth");
			}
			set {
				SetProperty ("OptimalWidth", value);
			}
		}
		public OOColumn(object obj) : base(obj)
		{
		}
	}

	public class OOSpreadsheet : OOSheetCellRange
	{
		public OOSpreadsheet(object obj) : base(obj)
		{
		}
		/// <summary>
		/// Reads the Columns property with the index as an argument and wraps the result as one
		/// column.
		/// </summary>
		public OOColumn Columns(int index) {
			return new OOColumn(GetProperty("Columns", index));
		}
	}

	public class OOCellProperties : OOInvoker
	{
		public OOCellProperties(object obj) : base(obj)
		{
		}
		public string CellStyle {
			get {
				return GetProperty<string> ("CellStyle");
			}
			set {
				SetProperty ("CellStyle", value);
			}
		}
		public Color CellBackColor {
			get {
				// Unpacks a packed ARGB int, top byte first: 0x80FF0000 gives A 0x80, R 0xFF, G 0,
				// B 0.
				var raw = GetProperty<int> ("CellBackColor");
				return Color.FromArgb ((byte)((raw & 0xFF000000) >> 24), (byte)((raw & 0x00FF0000) >> 16), (byte)((raw & 0x0000FF00) >> 8), (byte)(raw & 0x000000FF));
			}
			set {
				// Packs the channels back the same way, so A 0, R 0x12, G 0x34, B 0x56 becomes
				// 0x00123456; OOBorderLine.Color uses the same layout.
				SetProperty("CellBackColor", ((value.A << 24) | (value.R << 16) | (value.G << 8) | value.B));
			}
		}
		public bool IsCellBackgroundTransparent {
			get {
				return GetProperty<bool> ("IsCellBackgroundTransparent");
			}
			set {
				SetProperty ("IsCellBackgroundTransparent", value);
			}
		}
		public int HoriJustify {
			get {
				return GetProperty<int> ("HoriJustify");
			}
			set {
				SetProperty ("HoriJustify", value);
			}
		}
		public int VertJustify {
			get {
				return GetProperty<int> ("VertJustify");
			}
			set {
				SetProperty ("VertJustify", value);
			}
		}
		public bool IsTextWrapped {
			get {
				return GetProperty<bool> ("IsTextWrapped");
			}
			set {
				SetProperty ("IsTextWrapped", value);
			}
		}
		public short ParaIndent {
			get {
				return GetProperty<short> ("ParaIndent");
			}
			set {
				SetProperty ("ParaIndent", value);
			}
		}
		public int Orientation {
			get {
				return GetProperty<int> ("Orientation");
			}
			set {
				SetProperty ("Orientation", value);
			}
		}
		public long RotateAngle {
			get {
				return GetProperty<long> ("RotateAngle");
			}
			set {
				SetProperty ("RotateAngle", value);
			}
		}
	}

	/// <summary>
	/// With Inherited set to false, a subclass of a tagged wrapper carries no attribute of its own
	/// and fails the check in GetStruct&lt;T&gt;.
	/// </summary>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class OOStructAttribute : Attribute
	{
		public string UNOTypeName { get; private set; }

		public OOStructAttribute(string UNOTypeName) {
			this.UNOTypeName = UNOTypeName;
		}
	}

	/// <summary>
	/// The attribute names the struct type GetStruct&lt;T&gt; asks the bridge for when creating a
	/// blank instance of this wrapper.
	/// </summary>
	[OOStruct("com.sun.star.table.BorderLine")]
	public sealed class OOBorderLine : OOInvoker
	{
		public OOBorderLine(object obj) : base(obj)
		{
		}
		public Color Color {
			get {
				var raw = GetProperty<int>("Color");
				return Color.FromArgb ((byte)((raw & 0xFF000000) >> 24), (byte)((raw & 0x00FF0000) >> 16), (byte)((raw & 0x0000FF00) >> 8), (byte)(raw & 0x000000FF));
			}
			set {
				SetProperty("Color", ((value.A << 24) | (value.R << 16) | (value.G << 8) | value.B));
			}
		}
		public short InnerLineWidth {
			get {
				return GetProperty<short>("InnerLineWidth");
			}
			set {
				SetProperty ("InnerLineWidth", value);
			}
		}
		public short OuterLineWidth {
			get {
				return GetProperty<short>("OuterLineWidth");
			}
			set {
				SetProperty ("OuterLineWidth", value);
			}
		}
		public short LineDistance {
			get {
				return GetProperty<short>("LineDistance");
			}
			set {
				SetProperty ("LineDistance", value);
			}
		}
	}

	[OOStruct("com.sun.star.table.TableBorder")]
	public sealed class OOTableBorder : OOInvoker
	{
		public OOTableBorder(object obj) : base(obj)
		{
		}
		/// <summary>
		/// The setter hands over the wrapped struct object, not the wrapper, so a null value throws
		/// NullReferenceException before any remote call; the other line setters do the same.
		/// </summary>
		public OOBorderLine TopLine {
			get {
				return new OOBorderLine(GetProperty("TopLine"));
			}
			set {
				SetProperty("TopLine", value.ContainedObject);
			}
		}
		public bool IsTopLineValid {
			get {
				return GetProperty<bool> ("IsTopLineValid");
			}
			set {
				SetProperty ("IsTopLineValid", value);
			}
		}
		public OOBorderLine BottomLine {
			get {
				return new OOBorderLine(GetProperty("BottomLine"));
			}
			set {
				SetProperty("BottomLine", value.ContainedObject);
			}
		}
		public bool IsBottomLineValid {
			get {
				return GetProperty<bool> ("IsBottomLineValid");
			}
			set {
				SetProperty ("IsBottomLineValid", value);
			}
		}
		public OOBorderLine LeftLine {
			get {
				return new OOBorderLine(GetProperty("LeftLine"));
			}
			set {
				SetProperty("LeftLine", value.ContainedObject);
			}
		}
		public bool IsLeftLineValid {
			get {
				return GetProperty<bool> ("IsLeftLineValid");
			}
			set {
				SetProperty ("IsLeftLineValid", value);
			}
		}
		public OOBorderLine RightLine {
			get {
				return new OOBorderLine(GetProperty("RightLine"));
			}
			set {
				SetProperty("RightLine", value.ContainedObject);
			}
		}
		public bool IsRightLineValid {
			get {
				return GetProperty<bool> ("IsRightLineValid");
			}
			set {
				SetProperty ("IsRightLineValid", value);
			}
		}
		public OOBorderLine HorizontalLine {
			get {
				return new OOBorderLine(GetProperty("HorizontalLine"));
			}
			set {
				SetProperty("HorizontalLine", value.ContainedObject);
			}
		}
		public bool IsHorizontalLineValid {
			get {
				return GetProperty<bool> ("IsHorizontalLineValid");
			}
			set {
				SetProperty ("IsHorizontalLineValid", value);
			}
		}
		public OOBorderLine VerticalLine {
			get {
				return new OOBorderLine(GetProperty("VerticalLine"));
			}
			set {
				SetProperty("VerticalLine", value.ContainedObject);
			}
		}
		public bool IsVerticalLineValid {
			get {
				return GetProperty<bool> ("IsVerticalLineValid");
			}
			set {
				SetProperty ("IsVerticalLineValid", value);
			}
		}
		public short Distance {
			get {
				return GetProperty<short>("Distance");
			}
			set {
				SetProperty ("Distance", value);
			}
		}
		public bool IsDistanceValid {
			get {
				return GetProperty<bool> ("IsDistanceValid");
			}
			set {
				SetProperty ("IsDistanceValid", value);
			}
		}
	}

	/// <summary>
	/// Public fields carrying the service manager, document, sheet collection and active sheet,
	/// plus counters and extra data, so generation steps can pass one object between them.
	/// </summary>
	public class OOCalcGeneratorContext
	{
		public OOServiceManager   f_service_manager;
		public OOSpreadsheetDocument f_document;
		public OOSpreadsheets     f_sheets;
		public OOSpreadsheet      f_active_sheet;
		public int                f_col_number;
		public int                f_X;
		public int                f_Y;
		public object             f_addon_data;
	}
}
