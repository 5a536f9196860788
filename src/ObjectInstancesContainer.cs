/*
 * Holds the object instances of one view model and writes them out as a CreateObjects block, with
 * each instance adding its own line between the braces.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace SimileWorkbench
{
    public class ObjectInstancesContainer
    {
        private readonly WorkbenchViewModel _parentViewModel;
        private ObservableCollection<ObjectInstance> _objects;

        public ObjectInstancesContainer(WorkbenchViewModel vm)
        {
            this._parentViewModel = vm;
            this._objects = new ObservableCollection<ObjectInstance>();
        }

        public ObservableCollection<ObjectInstance> Objects
        {
            get { return this._objects; }
        }

        public WorkbenchViewModel ParentViewModel
        {
            get { return this._parentViewModel; }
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

            // Two instances give CreateObjects, a line with an opening brace, their two
            // tab-indented lines, a closing brace and a blank line. With no instances, only the
            // header and the braces are written.
            outputString += "CreateObjects\n{\n";

            // Write the data for individual objects.
            for (i = 0; i < this._objects.Count; i++)
            {
                this._objects[i].writeData(ref outputString);
            }

            outputString += "}\n\n";
        }
    }
}
