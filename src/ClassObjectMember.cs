/*
 * Represents one member of a class definition as a type and name pair kept in a KeyValuePair, with
 * the type as key and the name as value. Renaming a member walks the object instances container
 * reached through the parent class and its view model. It renames matching fields on instances of
 * that class so they stay in step. Changes are announced through PropertyChanged under the name
 * ClassMember, and writeData renders the member as one tab-indented text line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace SimileWorkbench 
{
    public class ClassObjectMember : INotifyPropertyChanged
    {
        private KeyValuePair<string, string> _classMember;  
        private readonly ClassObject _parent;
        /// <summary>
        /// Shared by every member and filled once by the static constructor, so index i holds the
        /// display string for data type code i.
        /// </summary>
        private static ObservableCollection<string> _memberTypeDisplayStrings;
        
        static ClassObjectMember()
        {
            _memberTypeDisplayStrings = new ObservableCollection<string>();
            // Codes run from 0 up to but not including NUM_DATA_TYPES and are added in order, so a
            // position in the list equals its code.
            for (int i = 0; i < (int)DataTypes.NUM_DATA_TYPES; i++)
            {
                _memberTypeDisplayStrings.Add(ClassObject.getDataTypeStringFromCode(i));
            }
        }

        public ClassObjectMember(string memberType, string memberName, ClassObject parent)
        {
            _classMember = new KeyValuePair<string, string>(memberType, memberName);
            _parent = parent;
        }

        public KeyValuePair<string, string> ClassMember
        {
            get { return _classMember; }
            set { _classMember = value;  }
        }

        public string MemberType
        {
            get { return _classMember.Key; }
            // KeyValuePair cannot be changed in place, so a new pair is built that keeps the
            // current name.
            set { _classMember = new KeyValuePair<string, string>(value, _classMember.Value); OnPropertyChanged("ClassMember"); }
        }

        public string MemberName
        {
            get { return _classMember.Value; }

            // need to update all instances of this variable as they also have a reference to it
            set 
            {
                // The old name is saved first because the loop below matches instance fields
                // against it and renames them to the new value already held in _classMember.
                string oldValue = _classMember.Value;
                _classMember = new KeyValuePair<string, string>(_classMember.Key, value);

                // find all instances of this member in the object instances container and rename them
                ObjectInstancesContainer instances = _parent.Parent.ParentViewModel.ObjectInstancesContainer;
                // Only the instances of this member's class are renamed; a field of the same name
                // in another class's instances stays.
                for (int i = 0; i < instances.Objects.Count; i++)
                {
                    for (int j = 0; j < instances.Objects[i].ObjectData.Count; j++)
                    {
                        // Every matching field is renamed, so duplicate names within one instance
                        // all change; setting the same name again leaves the fields as they were.
                        if (instances.Objects[i].ObjectType == _parent.ClassName && instances.Objects[i].ObjectData[j].MemberName == oldValue)
                        {
                            // found an instance 
                            instances.Objects[i].ObjectData[j].MemberName = _classMember.Value;
                        }
                    }
                }

                OnPropertyChanged("ClassMember"); 
            } 
        }

        public ClassObject Parent
        {
            get { return _parent; }
        }

        public static ObservableCollection<string> MemberTypeDisplayStrings
        {
            get { return _memberTypeDisplayStrings; }
        }

        public void writeData(ref StreamWriter writer)
        {
            string outputString = "";
            writeData(ref outputString);
            writer.Write(outputString);
        }

        /// <summary>
        /// Appends rather than assigns, so callers can gather several members into one string. For
        /// a member named "max speed" the appended text is a tab, the type with its spaces made
        /// underscores, a space, "max_speed" and a newline.
        /// </summary>
        public void writeData(ref string outputString)
        {
            // replace any spaces in the member name
            string noSpaceName = _classMember.Value;
            noSpaceName = noSpaceName.Replace(' ', '_');

            outputString += '\t' + _classMember.Key.Replace(' ', '_') + ' ' + noSpaceName + '\n';
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
