using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace SimileWorkbench
{
    public class SimileEnums
    {
        private readonly WorkbenchViewModel _parentViewModel;
        private string _displayName = "Enums";
        private ObservableCollection<Enum> _enums = new ObservableCollection<Enum>();

        public SimileEnums( WorkbenchViewModel vm )
         {
             this._parentViewModel = vm;
         }

        /// <summary>
        /// This property returns the name of this container to display on the tree view
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
        }

        /// <summary>
        /// This property returns the enums this container holds
        /// </summary>
        public ObservableCollection<Enum> Enums
        {
            get
            {
                return this._enums;
            }
        }

        /// <summary>
        /// This property returns the viewmodel this container belongs to
        /// </summary>
        public WorkbenchViewModel ParentViewModel
        {
            get
            {
                return this._parentViewModel;
            }
        }
    }

    public class Enum
    {
        private string _enumName;
        private ObservableCollection<EnumMember> _enumMembers;
        private SimileEnums _parent;

        public Enum( SimileEnums parent )
        {
            this._parent = parent;
            this._enumMembers = new ObservableCollection<EnumMember>();
        }

        /// <summary>
        /// This property returns the name of the enum
        /// </summary>
        public string EnumName
        {
            get
            {
                return this._enumName;
            }
            set
            {
                // Enum names share the class member type list, so the old name is removed before
                // the new one is added. The first time a name is set, the old name is null.
                if ( ClassObjectMember.MemberTypeDisplayStrings.Contains( this._enumName ) )
                {
                    ClassObjectMember.MemberTypeDisplayStrings.Remove( this._enumName );
                }

                string oldName = this._enumName;
                this._enumName = value;
                // The new name is added even if it is already present, so two enums with the same
                // name leave duplicate entries. A later rename of one of them removes only one
                // entry.
                ClassObjectMember.MemberTypeDisplayStrings.Add( this._enumName );

                // Classes are told the old and new names so members typed with this enum can
                // follow the rename.
                this._parent.ParentViewModel.updateClassTypes( false, oldName, this._enumName );
            }
        }

        /// <summary>
        /// This property returns the members that make up this enum
        /// </summary>
        public ObservableCollection<EnumMember> EnumMembers
        {
            get
            {
                return this._enumMembers;
            }
            set
            {
                this._enumMembers = value;
            }
        }

        /// <summary>
        /// This function lets you add a member to this enum
        /// </summary>
        /// <param name="member">enum member to add</param>
        public void addMember( string member )
        {
            this._enumMembers.Add( new EnumMember( member, this ) );
        }

        /// <summary>
        /// This property returns this enums parent (an instance of the SimileEnums class)
        /// </summary>
        public SimileEnums Parent
        {
            get
            {
                return this._parent;
            }
        }

        public void writeData( ref System.IO.StreamWriter writer )
        {
            string output = "";

            this.writeData( ref output );

            writer.Write( output );
        }
        public void writeData( ref string outputString )
        {
            string enumName = this._enumName;
            // Spaces become underscores in the exported name, so "Unit Type" is written as
            // Unit_Type. A null name throws here.
            enumName = enumName.Replace( ' ', '_' );

            outputString += "Enum " + enumName + '\n';
            
            outputString += "{\n";

            int i;
            for ( i = 0;
                i < this._enumMembers.Count;
                i++ )
            {
                this._enumMembers[ i ].writeData( ref outputString );
            }

            outputString += "}\n";
        }
    }
}
