/*
 * Holds one named, typed object instance with its member values, and renders it as one line of a
 * CreateObjects block. At construction it reads its parent container's view model to build a
 * context menu: the class-level menu items followed by a Remove Instance item. That item's command
 * parameter tracks ObjectName. ObjectName, ObjectType and ObjectData raise property-change events
 * for bindings, while members added through addObjectData reach the view through the
 * ObservableCollection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;


namespace SimileWorkbench
{
    public class ObjectInstance : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A name and value pair for one member. The constructor copies both strings, and both must
        /// be non-null because ToCharArray is called on them.
        /// </summary>
        public class InstanceDataMember
        {
            private string memberName;
            private string memberValue;

            public InstanceDataMember(string mName, string mValue)
            {
                this.memberName  = new string(mName.ToCharArray());
                this.memberValue = new string(mValue.ToCharArray());
            }

            public string MemberName
            {
                get { return this.memberName; }
                set { this.memberName = value; }
            }

            public string MemberValue
            {
                get { return this.memberValue; }
                set { this.memberValue = value; }
            }
        }

        private readonly ObjectInstancesContainer _parentContainer;

        private string _objectName;
        private string _objectType;
        private ObservableCollection<InstanceDataMember> _objectData;
        private MenuItem removeInstanceMenuItem;
        private ObservableCollection<MenuItem> _contextMenuItems = new ObservableCollection<MenuItem>();

        public ObjectInstance(ObjectInstancesContainer parent)
        {
            this._parentContainer = parent;
            this._objectData = new ObservableCollection<InstanceDataMember>();

            this.removeInstanceMenuItem = new MenuItem();
            this.removeInstanceMenuItem.Header = "Remove Instance";
            this.removeInstanceMenuItem.Command = this._parentContainer.ParentViewModel.RemoveObjectInstanceCommand;
            // ObjectName is still null at this point. The ObjectName setter updates this parameter
            // whenever a name is assigned, so the remove command receives the current name.
            this.removeInstanceMenuItem.CommandParameter = this._objectName;

            // Copies the class-level items present now; items added to that list later do not
            // appear in this instance's menu.
            for(int i = 0; i < this._parentContainer.ParentViewModel.SimileClasses.ContextMenuItems.Count; i++)
            {
                this._contextMenuItems.Add(this._parentContainer.ParentViewModel.SimileClasses.ContextMenuItems[i]);
            }

            this._contextMenuItems.Add(this.removeInstanceMenuItem);
        }

        public ObjectInstancesContainer ParentContainer
        {
            get {return this._parentContainer; }
        }

        public string ObjectName
        {
            get { return this._objectName; }
            set 
            {
                this._objectName = value;
                this.OnPropertyChanged("ObjectName");
                this.removeInstanceMenuItem.CommandParameter = this._objectName;
            }
        }

        public string ObjectType
        {
            get { return this._objectType; }
            set 
            {
                this._objectType = value;
                this.OnPropertyChanged("ObjectType");
            }
        }

        public ObservableCollection<InstanceDataMember> ObjectData
        {
            get
            {
                return this._objectData;
            }

            set
            {
                // Replacing the collection raises ObjectData so bindings switch to the new one.
                // addObjectData always adds to whichever collection is current.
                this._objectData = value;
                this.OnPropertyChanged("ObjectData");
            }
        }

        public ObservableCollection<MenuItem> ContextMenuItems
        {
            get
            {
                return this._contextMenuItems;
            }
        }

        public void addObjectData(string memberName, string memberValue)
        {
            this._objectData.Add(new InstanceDataMember(memberName, memberValue));
        }

        public void writeData(ref StreamWriter writer)
        {
            string outputString = "";

            this.writeData(ref outputString);
            writer.Write(outputString);
        }

        public void writeData(ref string outputString)
        {
            int i;

            // Builds one line: the type with spaces turned into underscores, then the Id and each
            // non-empty member. A type Light Switch named s1, with On State = true and an empty
            // Label, gives a tab, then Light_Switch( Id = s1 On_State = true ) and a newline. The
            // name and values are written unchanged.
            outputString += "\t" + this._objectType.Replace(' ', '_') + "( Id = " + this._objectName;
            for (i = 0; i < this._objectData.Count; i++)
            {
                // Members with empty values are left out, so a line may carry only the Id.
                if (this._objectData[i].MemberValue.Length > 0)
                {
                    outputString += " " + this._objectData[i].MemberName.Replace(' ', '_') + " = " + this._objectData[i].MemberValue;
                }
            }
            outputString += " )\n";
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
