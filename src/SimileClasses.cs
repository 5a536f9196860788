/*
 * SimileClasses holds the class definitions and keeps a context menu in step with them: each added
 * class gets an "Add New ... Instance" item under one root item, and removing a class drops its
 * item and every object instance of that type from the view model's ObjectInstancesContainer.
 * ClassObject holds a class's members; removing members strips matching data from its instances,
 * renaming rewrites instance types, menu items and the nearest-function entry, and writeData
 * serialises it as an Object block. Both types reach shared state only through the parent
 * WorkbenchViewModel, which must be set before a class is removed or a ClassObject's name or
 * members change.
 */
namespace SimileWorkbench
{
    using System.Windows.Controls;
    using System.Collections.ObjectModel;
    using System.IO;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public class SimileClasses
    {
        private readonly WorkbenchViewModel _parentViewModel;
        /// <summary>
        /// The single root entry whose Items hold one instance-creation item per class; it is also
        /// the only element of ContextMenuItems.
        /// </summary>
        private MenuItem rootMenuItem;
        public ObservableCollection<System.Windows.Controls.MenuItem> ContextMenuItems
        {
            get { return this.objectMenuItems; }
        }

        public MenuItem RootMenuItem
        {
            get
            {
                return rootMenuItem;
            }
        }

        private string _displayName = "Classes";
        private ObservableCollection<ClassObject> _classObjects = new ObservableCollection<ClassObject>();
        private ObservableCollection<MenuItem> objectMenuItems = new ObservableCollection<MenuItem>();

        /// <summary>
        /// The handler is attached before any class is added, so every later Add or Remove on
        /// ClassObjects reaches ClassObjects_CollectionChanged.
        /// </summary>
        public SimileClasses(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;
            rootMenuItem = new MenuItem();
            rootMenuItem.Header = "Add Object Instance";
            objectMenuItems.Add(rootMenuItem);
            _classObjects.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ClassObjects_CollectionChanged);

        }

        public string DisplayName
        {
            get { return this._displayName; }
        }
        public ObservableCollection<ClassObject> ClassObjects
        {
            get
            {
                return _classObjects;
            }
        }

        /// <summary>
        /// newClass is only read here; adding it raises the Add notification that builds its menu
        /// item.
        /// </summary>
        public void addClassObject(ref ClassObject newClass)
        {
            _classObjects.Add(newClass);
        }
      
        public WorkbenchViewModel ParentViewModel
        {
            get { return _parentViewModel; }
        }

        /// <summary>
        /// Only Add and Remove are handled; other actions, such as the Reset raised by Clear, leave
        /// the menu and instances as they are.
        /// </summary>
        void ClassObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // add a new instance
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    MenuItem instanceMenuItem = new MenuItem();
                    // The header uses the class name at the moment of adding, e.g. a class named
                    // Robot gives "Add New Robot Instance"; the ClassName setter rewrites it on
                    // rename.
                    instanceMenuItem.Header = string.Format("Add New {0} Instance", (e.NewItems[i] as ClassObject).ClassName);
                    instanceMenuItem.Command = _parentViewModel.AddNewObjectInstanceCommand;
                    // The class name stored as CommandParameter is both what
                    // AddNewObjectInstanceCommand receives and the key used to find this item
                    // again on removal or rename.
                    instanceMenuItem.CommandParameter = (e.NewItems[i] as ClassObject).ClassName;
                    rootMenuItem.Items.Add(instanceMenuItem);
                }
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    // Menu items are matched by their CommandParameter string, not by reference to
                    // the removed ClassObject.
                    for (int j = 0; j < rootMenuItem.Items.Count; j++)
                    {
                        string removedClassName = (e.OldItems[i] as ClassObject).ClassName;

                        if ((rootMenuItem.Items[j] as MenuItem).CommandParameter as string == removedClassName)
                        {
                            rootMenuItem.Items.RemoveAt(j);
                        }
                    }
                }

                // remove any object instance associated with this type
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    // Every instance in the shared container whose ObjectType equals the removed
                    // class name is deleted, so no instance is left pointing at a missing type.
                    string typeName = (e.OldItems[i] as ClassObject).ClassName;
                    for (int j = 0; j < _parentViewModel.ObjectInstancesContainer.Objects.Count; j++)
                    {
                        if (_parentViewModel.ObjectInstancesContainer.Objects[j].ObjectType == typeName)
                        {
                            _parentViewModel.ObjectInstancesContainer.Objects.RemoveAt(j);
                            // Stepping j back after RemoveAt re-checks the element that shifted
                            // into slot j, e.g. two Robot instances at 3 and 4 are both removed
                            // instead of the second being skipped.
                            j--;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// A single class definition; its members are plain ClassObjectMember entries, and nested
    /// classes added as properties are flattened into those members.
    /// </summary>
    public class ClassObject 
    {
        private string _className;
        private ObservableCollection<ClassObjectMember> _classMembers;
        /// <summary>
        /// Class objects added through addProperty(ClassObject, string); their members are also
        /// copied into _classMembers.
        /// </summary>
        private ObservableCollection<ClassObject> _complexMembers;
        private SimileClasses _parent;

        public ClassObject(string name, SimileClasses parent)
        {
            _className = name;
            _classMembers = new ObservableCollection<ClassObjectMember>();
            _complexMembers = new ObservableCollection<ClassObject>();
            _parent = parent;
            // Only this initial collection is watched; assigning the ClassMembers property
            // replaces it without attaching the handler.
            _classMembers.CollectionChanged += new NotifyCollectionChangedEventHandler(ClassMembers_CollectionChanged);
        }

        /// <summary>
        /// On Remove, collects the removed member names, then deletes data entries with those names
        /// from every instance whose ObjectType is this class's current name; other actions are
        /// ignored.
        /// </summary>
        void ClassMembers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // remove the members on all the object instances
                List<string> removedMembers = new List<string>();
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    // Items that are not ClassObjectMember come out null from the as-cast and are
                    // skipped.
                    ClassObjectMember curMember = e.OldItems[i] as ClassObjectMember;
                    if (curMember != null)
                        removedMembers.Add(curMember.MemberName);
                }

                ObjectInstancesContainer objContainer = _parent.ParentViewModel.ObjectInstancesContainer;

                // go through each object within the container
                for (int i = 0; i < objContainer.Objects.Count; i++)
                {
                    // see if the type matches this class
                    if (objContainer.Objects[i].ObjectType == _className)
                    {
                        // go through the class members that were removed
                        for (int j = 0; j < removedMembers.Count; j++)
                        {
                            // look through the members to try to find a match
                            for (int k = 0; k < objContainer.Objects[i].ObjectData.Count; k++)
                            {
                                if (objContainer.Objects[i].ObjectData[k].MemberName == removedMembers[j])
                                {
                                    objContainer.Objects[i].ObjectData.RemoveAt(k);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void addProperty(string propertyType, string propertyName)
        {
            _classMembers.Add(new ClassObjectMember(propertyType, propertyName, this));
        }

        /// <summary>
        /// Flattens another class into this one: each of its members is copied as a new member
        /// named propertyName, a period, a space and the member name, e.g. propertyName pos and
        /// member x give "pos. x". The copy is taken once, so members added to newObject later do
        /// not appear here.
        /// </summary>
        public void addProperty(ClassObject newObject, string propertyName)
        {
            string type;
            string name;
            foreach (ClassObjectMember member in newObject.ClassMembers)
            {
                type = member.MemberType.ToString();
                name = propertyName + ". " + member.MemberName.ToString();

                ClassObjectMember flattenedMember = new ClassObjectMember(type, name, this);
                _classMembers.Add(flattenedMember);   
            }
            // The nested class itself is kept as well, in ComplexClassMembers.
            _complexMembers.Add(newObject);
        }

        public string ClassName
        {
            set
            {
                // The new name is stored first, and oldName carries the previous one for matching
                // the instances, menu items and function entry that still use it.
                string oldName = _className;
                _className = value;

                // update any old assosiations with the old name
                // starting with object names
                ObjectInstancesContainer instances = _parent.ParentViewModel.ObjectInstancesContainer;
                for(int i =0; i < instances.Objects.Count;i++)
                {
                    if (instances.Objects[i].ObjectType == oldName)
                    {
                        // Instances are linked to their class only by this type name string, so it
                        // has to be rewritten for them to stay attached.
                        instances.Objects[i].ObjectType = _className;
                    }
                }
                // instance menu items
                for (int i = 0; i < _parent.RootMenuItem.Items.Count; i++)
                {
                    MenuItem menuItem = _parent.RootMenuItem.Items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        // The menu item keyed by the old name gets both its parameter and its
                        // header updated, e.g. renaming Robot to Drone gives "Add New Drone
                        // Instance".
                        if (menuItem.CommandParameter as string == oldName)
                        {
                            menuItem.CommandParameter = _className;
                            menuItem.Header = string.Format("Add New {0} Instance", _className);
                        }
                    }
                }

                // condition functions
                // add/remove/change the nearest<class> function
                if (oldName.Length == 0 && _className.Length > 0)
                {
                    // add the object
                    _parent.ParentViewModel.ConditionFunctions.Add("nearest" + _className);
                    // Appending to both lists keeps ConditionFunctions and
                    // ConditionFunctionReturnsObject index-aligned, e.g. a class first named Robot
                    // adds nearestRobot paired with true.
                    _parent.ParentViewModel.ConditionFunctionReturnsObject.Add(true);
                }
                else
                {
                    // Otherwise the entry is found as "nearest" plus the old name; if none
                    // matches, nothing is added here.
                    for (int i = 0; i < _parent.ParentViewModel.ConditionFunctions.Count; i++)
                    {
                        if (_parent.ParentViewModel.ConditionFunctions[i] == "nearest" + oldName)
                        {
                            // remove
                            if (_className.Length == 0)
                            {
                                // Both lists lose the same index so each function name stays
                                // paired with its flag.
                                _parent.ParentViewModel.ConditionFunctions.RemoveAt(i);
                                _parent.ParentViewModel.ConditionFunctionReturnsObject.RemoveAt(i);
                            }
                            else
                            {
                                // change
                                _parent.ParentViewModel.ConditionFunctions[i] = "nearest" + _className;
                            }
                            // Only the first matching entry is changed or removed.
                            break;
                        }
                    }
                }
            }

            get
            {
                return _className;
            }
        }

        public ObservableCollection<ClassObject> ComplexClassMembers
        {
            get
            {
                return _complexMembers;
            }
            set
            {
                _complexMembers = value;
            }
        }
        public ObservableCollection<ClassObjectMember> ClassMembers
        {
            get
            {
                return _classMembers;
            }
            set
            {
                _classMembers = value;
            }
        }
        public SimileClasses Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The whole block is built in a string by the other overload, then written to the stream
        /// in one call.
        /// </summary>
        public void writeData(ref StreamWriter writer)
        {
            string output = "";
            writeData(ref output);
            writer.Write(output);
        }

        public void writeData(ref String outputString)
        {
            string objName = _className;
            // Spaces in the class name become underscores, e.g. "Mobile Robot" is written as the
            // line Object Mobile_Robot, followed by each member's own output between brace lines.
            objName = objName.Replace(' ', '_');
            outputString += "Object " + objName + '\n';
            outputString += "{\n";
            for(int i=0;i < _classMembers.Count;i++)
            {
                _classMembers[i].writeData(ref outputString);
            }
            outputString += "}\n";
        }

        /// <summary>
        /// Maps a DataTypes code to its display name; any code outside the four handled cases gives
        /// "Invalid Type".
        /// </summary>
        public static string getDataTypeStringFromCode(int dataType)
        {
            switch (dataType)
            {
                case (int)DataTypes.Integer: return "Integer";
                case (int)DataTypes.Double: return "Double";
                case (int)DataTypes.Boolean: return "Boolean";
                case (int)DataTypes.String: return "String";
                default: return "Invalid Type";
            }
        }
    }
}
