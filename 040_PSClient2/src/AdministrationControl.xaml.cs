/*
 * Builds and runs an administration tab: a tree on the left lists reference tables with their
 * records, global database setting categories, and a users node with one child per user. Selecting
 * a node puts that node's editor into params_border, and the node, or an editor that is one,
 * receives the saved data through IPSRecordStorage. Each tree item's Header is its Node, and that
 * link is how the code moves between the two. Before the selection moves, AskSave offers to save
 * unsaved edits. Each save rebuilds the tree and restores the expanded and selected nodes. The
 * tree is built the first time the control becomes visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using Editors = PSClient2.Editors;

using LoginService = PSClient2.LoginService;

using PSSDB;
using SOLLERO;
using PSClientBase;


namespace PSClient2 {
  public partial class AdministrationControl : UserControl, IPSDBParamSupport, IPSTabControl {

    /// <summary>
    /// Database whose entity tables become the reference roots; it is fetched again on selection
    /// change when PSClientStatic.NeedReloadAdminControl is set.
    /// </summary>
    private SELRABEXDatabase f_db;
    /// <summary>
    /// Set once the queued CreateTree has run, so later visibility changes do not build the tree
    /// again.
    /// </summary>
    private bool f_tree_created;
    /// <summary>
    /// Re-entrancy guard: rebuilding the tree changes the selection, which fires
    /// tree_SelectedItemChanged, then AskSave, then RefreshTree again. While the flag is set those
    /// nested calls return at once.
    /// </summary>
    private bool f_refresh_tree_lock;

    #region Вспомогательные структуры

    /// <summary>
    /// A node is attached either as a root of a TreeView (f_root_tree set) or under another node
    /// (Parent set), never both. AddChild and SetRoot enforce this. Subclasses decide which menu
    /// actions are enabled, what editor appears and how data is added or deleted.
    /// </summary>
    private abstract class Node : IEquatable<Node>, IComparable<Node> {

      private TreeViewItem f_view_item;
      private TreeView f_root_tree;

      #region Node Abstracts

      /// <summary>
      /// The CanAdd, CanDelete and CanCopy flags are read in tree_SelectedItemChanged to enable the
      /// add and delete menu items and to show the copy item for the selected node.
      /// </summary>
      public abstract bool CanAdd {
        get;

      }

      public abstract bool CanDelete {
        get;

      }

      public abstract bool CanCopy {
        get;
      }

      /// <summary>
      /// Called on every selection of the node, so each selection gets a new editor instance placed
      /// in params_border.
      /// </summary>
      public abstract System.Windows.UIElement CreateContent();

      public abstract void BeforeDestroyContent(object content);

      /// <summary>
      /// Equality must follow the underlying data, not the object reference. RefreshTree uses it to
      /// find the previously selected node among freshly created ones. AddChild and
      /// AddGlobalSettings use it to reject duplicates.
      /// </summary>
      public abstract bool Equals(Node other);

      public  abstract override Int32 GetHashCode();

      /// <summary>
      /// Add creates and attaches a new child. AddCopy attaches under this node a new child built
      /// from src_node. Kinds that do not support an operation throw NotSupportedException.
      /// </summary>
      public abstract Node Add();
      public abstract Node AddCopy(Node src_node);

      public abstract void Delete();

      #endregion

      #region Props

      /// <summary>
      /// Created on first access. Setting Header to the node itself lets ChildrenQuery and
      /// GetNodeByItem recover the node from a TreeViewItem.
      /// </summary>
      public TreeViewItem ViewItem {
        get {
          if (this.f_view_item == null) {
            this.f_view_item = new TreeViewItem();
            this.f_view_item.Header = this;
          }
          return this.f_view_item;
        }
      }

      public Node Parent { get; private set; }

      /// <summary>
      /// A node whose item was never created has no children. Any child item whose Header is not a
      /// Node throws while the query is enumerated.
      /// </summary>
      public IEnumerable<Node> ChildrenQuery {
        get {
          if (this.f_view_item == null)
            yield break;

          foreach (TreeViewItem item in this.f_view_item.Items) {

            if (item.Header is Node) {
              yield return (Node) item.Header;
            } else {
              throw new Exception("AdministrationControl.Node: Invalid header in child.");
            }

          }
        }
      }

      /// <summary>
      /// Post-order traversal: descendants first, then this node. For R containing A, which
      /// contains B, it yields B, A, R.
      /// </summary>
      public IEnumerable<Node> TreeQuery {
        get {

          foreach (var child in this.ChildrenQuery)
            foreach (var child_child in child.TreeQuery)
              yield return child_child;

          yield return this;
        }
      }

      /// <summary>
      /// Marks a node created by Add or AddCopy. When it is selected, its editor is flagged as
      /// changed, so leaving it prompts to save even if nothing was edited.
      /// </summary>
      public bool IsAdded { get; set; }

      public bool IsRoot {
        get {
          return this.f_root_tree != null;
        }
      }

      #endregion





      #region Node Members

      public Node[] GetChildren() {
        return ChildrenQuery.ToArray();
      }

      public Node[] GetTree() {
        return TreeQuery.ToArray();
      }

      public override bool Equals(object obj) {
        return (obj is Node) && Equals((Node) obj);
      }

      /// <summary>
      /// A node already attached anywhere is rejected, as is a node equal to any node already in
      /// this subtree.
      /// </summary>
      public void AddChild(Node node) {
        if (node == null) {
          throw new ArgumentNullException("node");
        }
        if (node.Parent != null || node.IsRoot) {
          throw new ArgumentException("node", "AdministrationControl.Node: Данный элемент уже входит в дерево.");
        }
        // TreeQuery includes this node itself, so a node equal to its would-be parent is also
        // rejected.
        if (TreeQuery.Contains(node)) {
          throw new ArgumentException("node", "AdministrationControl.Node: Данный элемент уже входит в дерево данного.");
        }
        ViewItem.Items.Add(node.ViewItem);
        node.Parent = this;
      }

      /// <summary>
      /// Same exclusivity as AddChild. A node may become a root only while detached.
      /// </summary>
      public void SetRoot(TreeView tree) {
        if (tree == null) {
          throw new ArgumentNullException("tree");
        }
        if (Parent != null || IsRoot) {
          throw new InvalidOperationException("AdministrationControl.Node: Данный элемент уже входит в дерево.");
        }
        this.f_root_tree = tree;
        this.f_root_tree.Items.Add(ViewItem);
      }

      /// <summary>
      /// Detaches the node from whichever container holds it. Its own children stay under its item.
      /// Calling it on a detached node throws.
      /// </summary>
      public void Remove() {
        if (this.IsRoot) {
          this.f_root_tree.Items.Remove(ViewItem);
          this.f_root_tree = null;
          return;
        }
        if (this.Parent != null) {
          this.Parent.ViewItem.Items.Remove(ViewItem);
          this.Parent = null;
          return;
        }
        throw new InvalidOperationException("AdministrationControl.Node: Данный элемент уже ни к чему не привязан.");
      }

      /// <summary>
      /// Orders by display text. CreateTree sorts the roots with this, so tables, setting
      /// categories and users are mixed alphabetically.
      /// </summary>
      public int CompareTo(Node other) {
        if (other == null) {
          throw new ArgumentNullException("other");
        }
        return ToString().CompareTo(other.ToString());
      }
      #endregion

      /// <summary>
      /// Selecting the item fires tree_SelectedItemChanged, which swaps the editor.
      /// </summary>
      public void Select() {
        if (ViewItem == null)
          return;

        try {
          ViewItem.IsSelected = true;
        } catch (NullReferenceException) {
          // A NullReferenceException from WPF theming is traced and swallowed only if the item did
          // become selected; otherwise it is rethrown.
          System.Diagnostics.Trace.WriteLine("AdministrationControl: match_node.ViewItem.IsSelected (WPF theme)");

          if (!ViewItem.IsSelected)
            throw;
        }
      }

      public abstract void Refresh();
    }

    #region SubTypes

    /// <summary>
    /// A single user under UsersNode. Its editor works on a copy and saves through the owning
    /// UsersNode.
    /// </summary>
    private sealed class UserNode : Node {

      public UsersNode Owner { get; private set; }
      public PSACUser User { get; private set; }

      public UserNode(UsersNode owner, PSACUser user) {
        this.Owner = owner;
        this.User = user;
      }

      #region Node Members

      public override bool CanAdd {
        get { return false; }
      }

      public override bool CanDelete {
        get { return true; }
      }

      public override bool CanCopy {
        get { return false; }
      }

      public override System.Windows.UIElement CreateContent() {
        Editors.UserEditor element = new Editors.UserEditor();
        // The editor gets a writable copy, so User itself is unchanged until the save goes through
        // Owner.InsertOrUpdate.
        element.Record = User.MakeWritableCopy();

        return new EditorContainer {
          Element = element,
          Storage = Owner
        };
      }

      public override void BeforeDestroyContent(object content) {
        // NOP
      }

      /// <summary>
      /// Equality by user, so after a rebuild the freshly loaded node for the same user matches the
      /// old one.
      /// </summary>
      public override bool Equals(Node other) {
        if (other is UserNode) {
          var other_as_user_node = (UserNode) other;
          return User.Equals(other_as_user_node.User);
        } else {
          return false;
        }
      }

      public override int GetHashCode() {
        return User.GetHashCode();
      }

      public override Node Add() {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Another user with a different ID and role ID 1 must remain; the error message calls that
      /// role Administrator. If the only such user is this one, InvalidOperationException is
      /// thrown, and menu_delete_Click shows it as a message. Otherwise the server deletes the user
      /// using the current client credentials, and then the local manager drops it.
      /// </summary>
      public override void Delete() {
        var superadmin = Owner.Users.FirstOrDefault(i => i.ID != User.ID && i.Role.ID == 1);
        if (superadmin == null) {
          throw new InvalidOperationException("Операция отменена:" + Environment.NewLine + "В системе должен остаться хотя бы 1 пользователь с ролью Администратор");
        }
        using (var login_service = PSServer.GetLoginService()) {
          login_service.DeleteUser(PSClientStatic.User.Name, PSClientStatic.PasswordHash, this.User.ID);
        }
        Owner.Users.Remove(User.ID);
      }

      public override string ToString() {
        return this.User.Name;
      }

      public override void Refresh() {
        throw new NotSupportedException();
      }

      public override Node AddCopy(Node src_node) {
        throw new NotSupportedException();
      }
      #endregion
    }

    /// <summary>
    /// One category of global database settings, backed by a type implementing IPSDBParamEditor.
    /// The node itself is the storage its editor saves to.
    /// </summary>
    private sealed class DBParamsNode : Node, PS3Intrf.IPSRecordStorage {

      public Type Type { get; private set; }

      public string Category { get; private set; }

      /// <summary>
      /// Throws for null or a type that does not implement the interface. One throwaway instance is
      /// created only to read Category, which becomes the node's text and identity.
      /// </summary>
      public DBParamsNode(Type type) {
        if (type == null)
          throw new ArgumentNullException("type");

        if (!typeof(IPSDBParamEditor).IsAssignableFrom(type))
          throw new ArgumentOutOfRangeException("type");

        this.Type = type;

        var instance = (PSSDB.IPSDBParamEditor) Activator.CreateInstance(type);
        this.Category = instance.Category;
      }

      #region Node Members

      public override bool CanAdd {
        get { return false; }
      }

      public override bool CanDelete {
        get { return false; }
      }

      public override bool CanCopy {
        get { return false; }
      }

      public override System.Windows.UIElement CreateContent() {
        // Each selection gets a new editor and a new parameter manager. DelayedMode is switched on
        // before the manager reaches the editor.
        var editor = (IPSDBParamEditor) Activator.CreateInstance(this.Type);
        var manager = PSClientStatic.Database.CreateParamManager();
        manager.DelayedMode = true;
        editor.Record = manager;

        return new EditorContainer {
          Element = (UIElement) editor,
          Storage = this
        };
      }

      public override void BeforeDestroyContent(object content) {
        // NOP
      }

      /// <summary>
      /// Identity by category. AddGlobalSettings throws if two editor types report the same
      /// category.
      /// </summary>
      public override bool Equals(Node other) {
        if (other is DBParamsNode) {
          var other_as_db_node = (DBParamsNode) other;
          return this.Category.Equals(other_as_db_node.Category);
        } else {
          return false;
        }
      }

      public override int GetHashCode() {
        return this.Category.GetHashCode();
      }

      public override Node Add() {
        throw new NotSupportedException();
      }

      public override void Delete() {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Saves the editor's manager, then reloads the client-wide DBParamManager so the rest of the
      /// client reads the new values.
      /// </summary>
      void PS3Intrf.IPSRecordStorage.InsertOrUpdate(object obj) {
        var manager = (PSDBParamManager) obj;
        manager.SaveData();
        PSClientStatic.DBParamManager.LoadData();
      }

      void PS3Intrf.IPSRecordStorage.Delete(object obj) {
        throw new NotSupportedException();
      }

      public override string ToString() {
        return this.Category;
      }

      public override void Refresh() {
        // NOP
      }

      public override Node AddCopy(Node src_node) {
        throw new NotSupportedException();
      }
      #endregion
    }

    /// <summary>
    /// Root node for users. It loads the role and user managers from the login service, holds one
    /// UserNode per user and acts as storage for those nodes' editors.
    /// </summary>
    private sealed class UsersNode : Node, PS3Intrf.IPSRecordStorage {

      public PSACUserManager Users { get; private set; }

      public PSACRoleManager Roles { get; private set; }

      /// <summary>
      /// Loads at construction, so the children exist when CreateTree attaches this node as a root.
      /// </summary>
      public UsersNode() {
        this.RefreshUsers();
      }

      #region Node Members

      public override bool CanAdd {
        get { return true; }
      }

      public override bool CanDelete {
        get { return false; }
      }

      public override bool CanCopy {
        get { return false; }
      }

      /// <summary>
      /// Reloads from the server on every selection and rebuilds the children. The grid shows the
      /// users sorted by name.
      /// </summary>
      public override System.Windows.UIElement CreateContent() {
        RefreshUsers();
        var element = new Editors.UsersEditor {
          data_grid = {
            ItemsSource = Users.OrderBy(i => i.Name).ToArray()
          }
        };
        // A double-click on a grid row selects the matching child node.
        element.data_grid.MouseDoubleClick += data_grid_MouseDoubleClick;

        return element;
      }

      public override void BeforeDestroyContent(object content) {
        // NOP
      }


      /// <summary>
      /// Every UsersNode equals every other and they share one hash. This way RefreshTree matches
      /// the new users root to the old one.
      /// </summary>
      public override bool Equals(Node other) {
        return (other is UsersNode);
      }

      public override int GetHashCode() {
        return 1;
      }

      /// <summary>
      /// Creates a user with a new Guid, the role Roles returns for 3 and a default name, and
      /// attaches it as a child. Nothing reaches the server until its editor is saved.
      /// </summary>
      public override Node Add() {
        var user = new PSACUser(
          Guid.NewGuid(),
          this.Roles[3],
          "Новый пользователь");
        var user_node = new UserNode(this, user);
        this.AddChild(user_node);

        return user_node;
      }

      public override void Delete() {
        throw new NotSupportedException();
      }

      public override string ToString() {
        return "Пользователи";
      }

      public override Node AddCopy(Node node) {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Serializes the user and sends it to the login service with the current credentials.
      /// </summary>
      void PS3Intrf.IPSRecordStorage.InsertOrUpdate(object obj) {
        if (!(obj is PSACUser))
          throw new ArgumentOutOfRangeException("obj");

        var user = (PSACUser) obj;
        using (var login_service = PSServer.GetLoginService()) {
          login_service.SetUser(
            PSClientStatic.User.Name,
            PSClientStatic.PasswordHash,
            LORSAVIO.PSBinary.Serialize(user)
          );
        }

        // If the saved user is the logged-in one and carries a Hash, the client logs in again with
        // it, so the session uses the edited data.
        if (user.Equals(PSClientStatic.User) && user.Hash != null) {
          PSClientStatic.Login(user, user.Hash);
        }
      }

      void PS3Intrf.IPSRecordStorage.Delete(object obj) {
        throw new NotSupportedException();
      }

      public override void Refresh() {
        // NOP
      }
      #endregion

      /// <summary>
      /// Maps the clicked row to the child UserNode by user equality, then expands this node and
      /// selects the child.
      /// </summary>
      private void data_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
        PSACUser user = (PSACUser) ((System.Windows.Controls.DataGrid) sender).SelectedItem;
        if (user == null)
          return;

        var node = this.ChildrenQuery.OfType<UserNode>().SingleOrDefault(i => i.User.Equals(user));
        if (node != null) {
          ViewItem.IsExpanded = true;
          node.Select();
        }
      }

      /// <summary>
      /// Child items are cleared first, so repeated calls do not duplicate nodes.
      /// </summary>
      private void RefreshUsers() {
        ViewItem.Items.Clear();
        using (var login_service = PSServer.GetLoginService()) {
          this.Roles = (PSACRoleManager) LORSAVIO.PSBinary.Deserialize(login_service.GetRoleManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash));
          this.Users = (PSACUserManager) LORSAVIO.PSBinary.Deserialize(login_service.GetUserManager(PSClientStatic.User.Name, PSClientStatic.PasswordHash));
        }
        foreach (var user in this.Users.OrderBy(i => i.Name)) {
          // Each user gets the freshly loaded role manager before its node is created.
          user.RoleManager = this.Roles;
          this.AddChild(new UserNode(this, user));
        }
      }
    }

    /// <summary>
    /// Root node for one entity table whose record type has PSRefEditorAttribute. Its children are
    /// RecordNodes, and its content is a data view of the table.
    /// </summary>
    private sealed class RefNode : Node {

      public BaseEntityTable Table { get; private set; }

      #region Node Members

      public override bool CanAdd {
        get { return true; }
      }

      public override bool CanDelete {
        get { return false; }
      }

      public override bool CanCopy {
        get { return false; }
      }

      public override System.Windows.UIElement CreateContent() {
        // Looks up the table by name in PSClientStatic.Database and replaces Table with it. This
        // throws if several tables match; if none does, Table becomes null.
        this.Table = (BaseEntityTable) PSClientStatic.Database.Tables.Values.Where(i => i.Name == this.Table.Name).SingleOrDefault();

        var view = new DMVDataView();
        view.DoubleClick += data_view_DoubleClick;

        // avoid DefaultSorting
        if ((object) this.Table == (object) PSClientStatic.Database.ViolationTypes) {
          view.DefGrouppingIndex = 0;
          view.Query = PSClientStatic.Database.ViolationTypes.Select(
            PSClientStatic.Database.ViolationTypes.Desc(i => i.IsOn)
          );
        } else {
          view.Query = this.Table.TypedSelectWithAutoSort();
        }

        return view;
      }

      public override void BeforeDestroyContent(object content) {
        // NOP
      }

      public override string ToString() {
        return this.Table.Defination.FriendlyName;
      }

      public override bool Equals(Node other) {
        return (other is RefNode) && Table.Equals(((RefNode) other).Table);
      }

      public override int GetHashCode() {
        return Table.GetHashCode();
      }

      public override Node Add() {
        // Creates a record from the table and attaches it as a child RecordNode. The record is
        // only persisted when its editor saves.
        var node = new RecordNode((PSDBRecord) ((BaseEntityRecord) ((TORDENO.DataModel.Table) this.Table).CreateRecord()).UntypedValue);
        AddChild(node);

        return node;
      }

      public override void Delete() {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Both records come from this table, so field indices line up.
      /// </summary>
      public override Node AddCopy(Node src_node) {
        BaseEntityRecord result = (BaseEntityRecord) ((TORDENO.DataModel.Table) this.Table).CreateRecord();
        Record source = ((RecordNode) src_node).Record.Wrapper;

        // copy fields
        for (int i = 0; i < result.Count; ++i) {
          FieldDef fld_def = result[i].Defination;
          // Primary key and code fields are skipped, so the copy keeps its own keys. With fields
          // ID (primary key), Code (code field) and Name, only Name is copied.
          if (!fld_def.IsPrimaryKey && !fld_def.IsCodeField)
            result[i].Value = source[i].Value;
        }

        RecordNode node = new RecordNode((PSDBRecord) result.UntypedValue);

        AddChild(node);
        return node;
      }
      #endregion

      /// <summary>
      /// Fills the children in the table's automatic sort order when the node is created.
      /// </summary>
      public RefNode(BaseEntityTable table) {
        this.Table = table;

        foreach (PSDBRecord rec in this.Table.TypedSelectWithAutoSort()) {
          this.AddChild(new RecordNode(rec));
        }
      }

      /// <summary>
      /// Maps the double-clicked record to the child RecordNode by record equality, then expands
      /// this node and selects the child.
      /// </summary>
      private void data_view_DoubleClick(object sender, RoutedEventArgs e) {
        var view = (DMVDataView) sender;
        var record = (PSDBRecord) view.SelectedRecord;
        if (record == null)
          return;

        var node = this.ChildrenQuery.OfType<RecordNode>().SingleOrDefault(i => i.Record.Equals(record));
        if (node != null) {
          ViewItem.IsExpanded = true;
          node.Select();
        }
      }

      /// <summary>
      /// Called when this root is selected. It reloads the children from the table, so records
      /// added or removed elsewhere appear.
      /// </summary>
      public override void Refresh() {
        ViewItem.Items.Clear();
        // AddChild adds always to the end, so we needn't sort it
        foreach (PSDBRecord rec in this.Table.TypedSelectWithAutoSort()) {
          this.AddChild(new RecordNode(rec));
        }
      }
    }

    /// <summary>
    /// A single record. Its editor control type comes from the record type's PSRefEditorAttribute,
    /// and the node is the storage that editor saves to.
    /// </summary>
    private sealed class RecordNode : Node, PS3Intrf.IPSRecordStorage {
      public PSDBRecord Record { get; private set; }

      #region Node Members

      public override bool CanAdd {
        get { return false; }
      }

      public override bool CanDelete {
        get { return true; }
      }

      public override bool CanCopy {
        get { return true; }
      }

      public override System.Windows.UIElement CreateContent() {
        // Type.GetType is called with throwOnError true, so an unknown control type name throws
        // instead of returning null.
        var refedit_attr = (PS3Intrf.PSRefEditorAttribute) Record.GetType().GetCustomAttribute(typeof(PS3Intrf.PSRefEditorAttribute));
        if (refedit_attr == null)
          throw new Exception("Record type does not have PSRefEditorAttribute.");

        var content = (UIElement) Activator.CreateInstance(Type.GetType(refedit_attr.Control, true));
        var editor = (PS3Intrf.IPSRecordEditor) content;

        // A control that also implements IPSRecordStorage is remembered here, so Delete can pass
        // the record to it.
        if (content is PS3Intrf.IPSRecordStorage)
          this.storage = (PS3Intrf.IPSRecordStorage) content;

        // The editor edits a copy; the node's Record changes only through the storage calls.
        editor.Record = this.Record.CreateCopy();

        return new EditorContainer {
          Element = content,
          Storage = this
        };
      }

      public override void BeforeDestroyContent(object content) {
        throw new NotSupportedException();
      }

      public override bool Equals(Node other) {
        return (other is RecordNode) && Record.Equals(((RecordNode) other).Record);
      }

      public override int GetHashCode() {
        return Record.GetHashCode();
      }

      public override Node Add() {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Deletes the record, then notifies the editor storage remembered by CreateContent. Without
      /// that earlier call, storage is still null and only the record deletion runs.
      /// </summary>
      public override void Delete() {
        Record.Delete();

        if (storage != null)
          storage.Delete(Record);
      }

      public RecordNode(PSDBRecord record) {
        this.Record = record;
      }

      public override string ToString() {
        return this.Record.ToString();
      }

      /// <summary>
      /// Every code field must convert to an integer above zero before the record is saved. For
      /// example, 0 or -5 throws and 7 passes.
      /// </summary>
      public void InsertOrUpdate(object obj) {
        if (!(obj is PSDBRecord))
          throw new ArgumentOutOfRangeException("obj");

        PSDBRecord rec = (PSDBRecord) obj;

        foreach (FieldDef fld in rec.Wrapper.Table.Defination.FieldDefs.OrderedList.Where(i => i.IsCodeField))
          if (Convert.ToInt32(rec.Wrapper[fld.Index].Value) <= 0)
            throw new Exception("Ключевое поле не может быть меньше или равным нулю.");

        rec.InsertOrUpdate();
      }

      public void Delete(object obj) {
        if (!(obj is PSDBRecord))
          throw new ArgumentOutOfRangeException("obj");

        PSDBRecord rec = (PSDBRecord) obj;
      }

      private PS3Intrf.IPSRecordStorage storage;
      #endregion

      public override void Refresh() {
        throw new NotSupportedException();
      }

      public override Node AddCopy(Node src_node) {
        throw new NotSupportedException();
      }
    }
    #endregion

    #endregion

    #region Props

    /// <summary>
    /// Roots come from the Header of each top-level item; a non-Node header makes Cast throw.
    /// </summary>
    private IEnumerable<Node> TreeRootsQuery {
      get {
        return tree.Items.OfType<TreeViewItem>().Select(i => i.Header).Cast<Node>();
      }
    }

    /// <summary>
    /// Flattens every root's subtree in post-order.
    /// </summary>
    private IEnumerable<Node> TreeQuery {
      get {
        return TreeRootsQuery.SelectMany(i => i.TreeQuery);
      }
    }

    public SpecialTypes.PSGridSaver MainGridSaver { get; private set; }

    public SpecialTypes.PSGridColWidth TreeColWidth { get; private set; }

    #endregion

    /// <summary>
    /// The grid saver keeps the main grid's column layout; the tree column is forced visible. The
    /// tree itself is built later, in UserControl_IsVisibleChanged.
    /// </summary>
    public AdministrationControl() {
      InitializeComponent();
      this.f_db = PSBase.PSStatic.GetDatabase(false);
      this.MainGridSaver = new SpecialTypes.PSGridSaver(this.main_grid, true, false);
      this.TreeColWidth = this.MainGridSaver.GetCol(tree_col);
      this.TreeColWidth.IsVisible = true;
    }

    #region Handlers

    private void UserControl_Loaded(object sender, RoutedEventArgs e) {
      bool design_mode = DesignerProperties.GetIsInDesignMode(this);
    }

    private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      if (PSClientBase.PSClientStatic.NeedReloadAdminControl) {
        f_db = PSBase.PSStatic.GetDatabase(false);
        PSClientBase.PSClientStatic.NeedReloadAdminControl = false;
      }
      
      // Either value may be null, for example when the tree is cleared; GetNodeByItem then returns
      // null.
      Node old_node = GetNodeByItem((TreeViewItem) e.OldValue);
      Node new_node = GetNodeByItem((TreeViewItem) e.NewValue);

      // With do_refresh true, AskSave rebuilds the tree whenever the changes were not saved.
      AskSave(old_node, true);

      if (new_node != null) {
        // Content is created before Refresh, so a RefNode re-resolves its table first and then
        // reloads its records from it.
        params_border.Child = new_node.CreateContent();
        if (new_node.IsRoot) {
          new_node.Refresh();
        }
        if (params_border.Child is EditorContainer) {
          var editor_cont = (EditorContainer) params_border.Child;
          // Each save rebuilds the tree, so renamed or reordered data shows at once.
          editor_cont.Saved += RefreshTreeHandler;
          if (new_node.IsAdded) {
            // A node added but not yet saved starts as changed, so leaving it triggers the save
            // prompt.
            editor_cont.WasChanged = true;
          }
        }
        // The menus follow the node's capability flags; with no selection all three are disabled
        // or hidden.
        menu_add.IsEnabled    = new_node.CanAdd;
        menu_delete.IsEnabled = new_node.CanDelete;
        menu_copy.Visibility  = new_node.CanCopy ? Visibility.Visible : Visibility.Collapsed;
      } else {
        menu_add.IsEnabled = false;
        menu_delete.IsEnabled = false;
        menu_copy.Visibility = System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Returns true only when the user chose Yes and Save returned normally. The prompt appears
    /// only if the current content is an EditorContainer with changes that were not yet saved.
    /// </summary>
    private bool AskSave(Node old_node, bool do_refresh) {
      if (old_node != null && params_border.Child is EditorContainer) {
        var editor = (EditorContainer) params_border.Child;

        if (!editor.WasSaved && editor.WasChanged) {
          bool is_saved = false;
          try {
            var msg_res = LANVETRO.MyMsgBox.Show("Сохранить изменения?", null, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (msg_res == MessageBoxResult.Yes) {
              editor.Save();
              is_saved = true;
            } else {
              // Declining drops the editor, so its unsaved changes are lost.
              this.params_border.Child = null;
              if (!do_refresh) { // если нет return внутри тела if'a, то обязательно setter, иначе SelectedItem не изменится!
                if (tree.SelectedItem is TreeViewItem) {
                  TreeViewItem tree_item = (TreeViewItem) tree.SelectedItem;
                  tree_item.IsSelected = false;
                  tree_item.IsSelected = true;
                }
              }
            }
            return is_saved;
          } finally {
            // Runs also when Save throws, before the exception propagates. The rebuild creates
            // nodes from current data, so nodes added but never saved disappear.
            if (do_refresh && !is_saved)
              RefreshTree();
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Handler for EditorContainer.Saved; RefreshTree's guard makes it a no-op when raised during a
    /// rebuild.
    /// </summary>
    private void RefreshTreeHandler(object sender, EventArgs e) {
      RefreshTree();
    }

    #region Menu

    private void menu_add_Click(object sender, RoutedEventArgs e) {
      Node node = GetNodeByItem((TreeViewItem) tree.SelectedItem);
      if (node == null) {
        return;
      }

      // Expanding the parent and selecting the new node opens its editor, already flagged as
      // changed through IsAdded.
      Node new_node = node.Add();
      node.ViewItem.IsExpanded = true;
      new_node.IsAdded = true;
      new_node.Select();
    }

    private void menu_copy_Click(object sender, RoutedEventArgs e) {
      Node node = GetNodeByItem((TreeViewItem) tree.SelectedItem);
      if (node == null)
        return;
      // Roots have no parent to copy under, so copying a root does nothing.
      if (node.Parent == null)
        return;
      Node child = node.Parent.AddCopy(node);
      child.ViewItem.IsExpanded = true;
      child.IsAdded = true;
      child.Select();
    }

    private void menu_delete_Click(object sender, RoutedEventArgs e) {
      try {
        Node node = GetNodeByItem((TreeViewItem) tree.SelectedItem);
        if (node == null) {
          return;
        }
        // The data is deleted before the node is detached, so a failing Delete leaves the node in
        // place.
        MessageBoxResult msg_res = LANVETRO.MyMsgBox.Show("Удалить элемент?", null, MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (msg_res == MessageBoxResult.Yes) {
          node.Delete();
          node.Remove();
          if (node is RecordNode) {
            // Record nodes are also removed from the client-wide content collection.
            PSClientBase.PSClientStatic.ClientContent.Remove(((RecordNode)node).Record);
          }
        }
      } catch (InvalidOperationException ex) {
        LANVETRO.MyMsgBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }
    #endregion

    #endregion

    #region Tree
    /// <summary>
    /// Gathers the table roots, the setting categories and the users root, sorts them by text and
    /// attaches each one to the tree.
    /// </summary>
    private void CreateTree() {
      var tmp = new List<Node>();
      AddReferenceNodes(tmp);
      AddGlobalSettings(tmp);
      tmp.Add(new UsersNode());

      tmp.Sort();
      foreach (var node in tmp) {
        node.SetRoot(this.tree);
      }
    }

    private void ClearTree() {
      // ToArray takes a snapshot first, because Remove changes tree.Items during the loop.
      foreach (Node item in TreeRootsQuery.ToArray()) {
        item.Remove();
      }
    }

    private void RefreshTree() {
      // Skips nested calls that start while a rebuild is running.
      if (this.f_refresh_tree_lock)
        return;
      this.f_refresh_tree_lock = true;

      try {
        Node saved_node = GetNodeByItem((TreeViewItem) this.tree.SelectedItem);

        // Expanded state is remembered by display text, so it survives the new node instances.
        // Nodes sharing a text share the state.
        List<string> opened_list = this.TreeQuery.Where(i => i.ViewItem.IsExpanded).Select(i => i.ToString()).ToList();

        tree.Items.Clear();
        // Creates all nodes anew from current data, including fresh server loads for users.
        this.CreateTree();

        foreach (var node in this.TreeQuery) {
          // Only nodes that have children are re-expanded.
          node.ViewItem.IsExpanded = (opened_list.Contains(node.ToString()) && node.ChildrenQuery.Count() > 0);
        }

        if (saved_node != null) {
          // The old selection is found again by Equals. If several nodes match, SingleOrDefault
          // throws.
          var match_node = this.TreeQuery.SingleOrDefault(i => saved_node.Equals(i));
          if (match_node != null) {
            match_node.Select();
          }
        }
      } finally {
        this.f_refresh_tree_lock = false;
      }
    }

    /// <summary>
    ///  Создает глобальный меню настройки БД (т.е. классы, реализующие IPSDBParamEditor).
    /// </summary>
    /// <param name="dest">Сюда добавляются созданные узлы (Node).</param>
    private void AddGlobalSettings(List<Node> dest) {
      // Scans only the executing assembly.
      AddGlobalSettings(dest, Assembly.GetExecutingAssembly());
    }

    private void AddGlobalSettings(List<Node> dest, Assembly assembly) {
      foreach (Type type in assembly.GetTypes()) {
        if (!typeof(PSSDB.IPSDBParamEditor).IsAssignableFrom(type))
          continue;
        // Types named AddonSettings get no node.
        if (type.Name == "AddonSettings")
          continue;

        var node = new DBParamsNode(type);
        if (dest.Contains(node)) {
          throw new InvalidOperationException("Дублирование узла глобальных настроек.");
        }
        dest.Add(node);
      }
    }

    /// <summary>
    /// Создает элементы Node всех типов PS3Record и добавляет их в коллекцию.
    /// </summary>
    private void AddReferenceNodes(ICollection<Node> dest) {
      // Uses the database's ordered table list; CreateTree re-sorts the result by text afterwards.
      foreach (BaseEntityTable item in this.f_db.Tables.OrderedList.OfType<BaseEntityTable>()) {
        if (item.RecordType.GetCustomAttribute<PS3Intrf.PSRefEditorAttribute>() != null) {
          dest.Add(new RefNode(item));
        }
      }
    }

    /// <summary>
    /// Null maps to null; an item whose Header is not a Node throws.
    /// </summary>
    private Node GetNodeByItem(TreeViewItem tvi) {
      if (tvi == null)
        return null;

      if (tvi.Header is Node) {
        return (Node) tvi.Header;
      } else {
        throw new ArgumentException("tvi", "Invalid item.");
      }

    }

    /// <summary>
    /// Вовращает список всех TreeViewItem, начиная с корневого узла.
    /// </summary>
    private static TreeViewItem[] getTreeViewItems(TreeView treeView) {

      // Concatenates the flattened subtrees of the top-level items in their order.
      List<TreeViewItem> rootItemsList = new List<TreeViewItem>();
      for (int i = 0; i < treeView.Items.Count; i++) {
        rootItemsList.AddRange(getTreeViewItems((TreeViewItem)treeView.Items[i]));
      }
      return rootItemsList.ToArray();
    }

    /// <summary>
    /// Рекурсивно вовращает список всех дочерних элементов TreeViewItem.
    /// </summary>
    private static TreeViewItem[] getTreeViewItems(TreeViewItem currentTreeViewItem) {
      // Pre-order: the item comes before its descendants, so R containing A containing B yields R,
      // A, B. Every entry in Items must be a TreeViewItem or the cast throws.
      List<TreeViewItem> treeViewItemsList = new List<TreeViewItem>();
      treeViewItemsList.Add(currentTreeViewItem);
      for (int i = 0; i < currentTreeViewItem.Items.Count; i++) {
        treeViewItemsList.AddRange(getTreeViewItems((TreeViewItem)currentTreeViewItem.Items[i]));
      }
      return treeViewItemsList.ToArray();
    }
    #endregion

    public void SaveParams(PSDBParamManager manager) {
      // The grid layout is stored per user under a fixed key; LoadParams reads it back with null
      // as the default when nothing was stored.
      manager.WriteUser("ADMINISTRATION_CONTROL_MAIN_GRID", this.MainGridSaver.Save());
    }

    public void LoadParams(PSDBParamManager manager) {
      this.MainGridSaver.Load(manager.ReadUser<byte[]>("ADMINISTRATION_CONTROL_MAIN_GRID", null));
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
      if (DesignerProperties.GetIsInDesignMode(this))
        return;

      // The first build is queued on the dispatcher instead of running inside this handler.
      // f_tree_created is set only when the queued build runs.
      if (this.IsVisible && !this.f_tree_created) {
        Dispatcher.BeginInvoke(new Action(() => {
          this.CreateTree();
          this.f_tree_created = true;
        }));
      }

      // Logs an administration activity each time the control becomes visible.
      if (e.NewValue.Equals(true)) {
        PSActivityLogger.Log(PSDBActivityActionType.Администрирование, MainWindow.ALogName);
      }
    }

    private void tree_Unloaded(object sender, RoutedEventArgs e) {
      if (tree.SelectedItem is TreeViewItem) {
        var tree_view_item = (TreeViewItem) tree.SelectedItem;
        var node = this.GetNodeByItem(tree_view_item);

        // Offers to save the current editor when the tree unloads; the tree is rebuilt if the
        // changes are not saved.
        AskSave(node, true);
      }
    }
    void IPSTabControl.Closing(object sender, CancelEventArgs e, bool is_active) {
      // Only the active tab prompts.
      if (!is_active)
        return;

      if (tree.SelectedItem is TreeViewItem) {
        var tree_view_item = (TreeViewItem)tree.SelectedItem;
        var node = this.GetNodeByItem(tree_view_item);

        // do_refresh is false, so no tree rebuild follows the prompt while the tab closes.
        AskSave(node, false);
      }
    }
  }
}
