using System.IO;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;


namespace SimileWorkbench.Exporter
{
    /// <summary>
    /// Writes the class definitions as one JSON array, with one object per class holding
    /// "ClassName" and one property per member mapping the member name to its type.
    /// </summary>
    class JSONExporter
    {
        /// <summary>
        /// Only the classes are read; the enums and rules are passed in but never written.
        /// </summary>
        public void export(string filePath, ref SimileClasses classes, ref SimileEnums enums, ref ObservableCollection<Rule> rules)
        {
            StreamWriter outputWriter = new StreamWriter(filePath);

            var classArray = new JArray();

            // print out ontology
            for (int i = 0; i < classes.ClassObjects.Count; i++)
            {
                // create new JSON object
                var obj = new JObject();

                // get the class
                ClassObject classObject = classes.ClassObjects[i];

                // set class name
                obj.Add("ClassName", classObject.ClassName);

                // add all the members
                foreach (ClassObjectMember member in classObject.ClassMembers)
                {
                    // define the property
                    var newProp = new JProperty(member.MemberName, member.MemberType);

                    // check if the property exists
                    JToken val = null; // used for Trygetvalue
                    // A member name that repeats within a class keeps its first type, because
                    // JObject.Add throws on a duplicate key. A member named "ClassName" is also
                    // dropped, since that key is already taken.
                    if (!obj.TryGetValue(member.MemberName, out val))
                    {
                        // add the property if it doesn't already exist
                        obj.Add(newProp);
                    }
                }

                // add the object to the array
                classArray.Add(obj);
            }
            // The whole array is built in memory and written at once, so a failure while building
            // leaves the file created but empty.
            outputWriter.WriteLine(classArray.ToString());


            // close the file
            outputWriter.Close();
        }
    }
}
