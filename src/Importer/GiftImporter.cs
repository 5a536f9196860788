/*
 * Imports class descriptions from a native reflection reader and turns them into ClassObject
 * instances built against the view model's SimileClasses. runImportScript derives three arguments
 * from the import path and extends the process PATH so the reader DLL can be loaded. It then has
 * the native entry point run a batch script in the script directory and reads the JSON array found
 * in GiftOutput.txt there. importFromFile passes each top-level object to createNewObject, which
 * recurses into nested objects and stores only top-level results, keyed by class name. The rule
 * and enum dictionaries are created, exposed and cleared together with the class dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace SimileWorkbench.Importer
{
    /// <summary>
    /// The DLL is named without a directory, so the native loader searches for it when runScript is
    /// first called; runImportScript appends the DLL's folder to PATH before that call.
    /// </summary>
    class NativeWrapper
    {
        // Imports a class reflection script
        [System.Runtime.InteropServices.DllImport("ECSCL_Java_Class_Reflection_Reader.dll", EntryPoint = "runJavaReflectionScript")]
        public static extern void runScript(StringBuilder directoryName, StringBuilder scriptName, string[] arguments, int numberOfArguments);
    }

    class GiftImporter
    {
        private const string SCRIPTNAME = "make.bat";
        private const string FILENAME = "GiftOutput.txt";
        /// <summary>
        /// Set through GiftImportPath before runImportScript; a null value makes IndexOf throw
        /// there.
        /// </summary>
        private string _giftImportPath;
        private Dictionary<string, Rule> _importedRules;
        private Dictionary<string, Enum> _importedEnums;
        /// <summary>
        /// Keyed by ClassName, so importing a class whose name is already present replaces the
        /// earlier entry.
        /// </summary>
        private Dictionary<string, ClassObject> _importedClassObjects;
        // Parent view model
        private readonly WorkbenchViewModel _parentViewModel;

        public string GiftImportPath
        {
            set { _giftImportPath = value; }
        }

        /// <summary>
        /// The relative default is resolved against the current working directory by GetFullPath
        /// when the script runs.
        /// </summary>
        private string _ecscl_Java = @"./ECSCL_Java";
        public string ECSCLJava
        {
            set { _ecscl_Java = value; }
        }

        /// <summary>
        /// Only the directory part of this path is used, to extend PATH.
        /// </summary>
        private string _ecscl_Ref_DLL = @"./ECSCL_Java_Class_Reflection_Reader.dll";
        public string ECSCLRefDll
        {
            set { _ecscl_Ref_DLL = value; }
        }

        /// <summary>
        /// The view model supplies the SimileClasses collection that every ClassObject created here
        /// is built with.
        /// </summary>
        public GiftImporter(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;
            _importedRules = new Dictionary<string, Rule>();
            _importedEnums = new Dictionary<string, Enum>();
            _importedClassObjects = new Dictionary<string, ClassObject>();
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see later imports and clears.
        /// </summary>
        public Dictionary<string, Rule> ImportedRules
        {
            get { return _importedRules; }
        }

        public Dictionary<string, Enum> ImportedEnums
        {
            get { return _importedEnums; }
        }

        public Dictionary<string, ClassObject> ImportedClassObjects
        {
            get { return _importedClassObjects; }
        }

        /// <summary>
        /// Empties the dictionaries in place, so references obtained from the getters remain valid
        /// but become empty.
        /// </summary>
        public void clearImportedData()
        {
            _importedRules.Clear();
            _importedEnums.Clear();
            _importedClassObjects.Clear();
        }

        /// <summary>
        /// The native call returns nothing, so the boolean result depends only on whether the
        /// output file can be read and parsed.
        /// </summary>
        public bool runImportScript()
        {
            StringBuilder scriptName = new StringBuilder(SCRIPTNAME);
            string[] arguments = new string[3];
            arguments[0] = _giftImportPath;

            // Worked example: "C:\proj\src\com\acme\model\" has "src\" at index 8, so the
            // substring starts at 12 and gives "com\acme\model\". If "src\" is absent, IndexOf
            // gives -1 and the substring starts at index 3.
            int index = _giftImportPath.IndexOf(@"src\");
            index += 4;
            string path = _giftImportPath.Substring(index);
            // Drops the final character, expected to be a trailing backslash, and the dots then
            // give "com.acme.model". An empty remainder makes the length -1, and Substring throws
            // ArgumentOutOfRangeException.
            path = path.Substring(0, path.Length-1);
            path = path.Replace('\\', '.');

            arguments[1] = path;
            arguments[2] = FILENAME;

            // Get the full path
            // The script directory is ECSCLJava, by default ECSCL_Java under the working directory.
            string ecscl_java =  System.IO.Path.GetFullPath(_ecscl_Java);
            StringBuilder dir = new StringBuilder(ecscl_java);
            // Appends the folder of the reader DLL to this process's PATH so the native loader can
            // find it; repeated calls keep appending.
            System.Environment.SetEnvironmentVariable(
                               "PATH",
                               System.Environment.GetEnvironmentVariable("PATH") + ";" + System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_ecscl_Ref_DLL)));
            // The count passed must match the three-element argument array, and execution
            // continues only after the native function returns.
            NativeWrapper.runScript(
                dir,
                scriptName,
                arguments,
                3);

            // The file is looked for in the same directory the script ran in, under the same name
            // that was passed as the third argument.
            string filePath = ecscl_java + @"\GiftOutput.txt";
            return importFromFile(filePath);
        }

        /// <summary>
        /// Expects a top-level JSON array of objects. A non-object element fails the foreach cast
        /// and returns false through the catch, but objects processed before it stay in the
        /// dictionary.
        /// </summary>
        public bool importFromFile(string filename)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    string json = sr.ReadToEnd();
                    Newtonsoft.Json.Linq.JArray Data = Newtonsoft.Json.Linq.JArray.Parse(json);
                    foreach (Newtonsoft.Json.Linq.JObject value in Data.Children())
                    {
                        createNewObject(value, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Reading or parsing failed, so the caller reports the error.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Worked example: a property "Type" whose value is {"ClassName":"Foo"} yields
        /// ("ClassName","Foo") followed by ("Type", the object's JSON text). A string property
        /// yields only its own pair, and any other value type yields a single pair holding its
        /// text.
        /// </summary>
        public List<Tuple<string, string>> parseJsonProperty(Newtonsoft.Json.Linq.JProperty subValue)
        {
            List<Tuple<string, string>> retval = new List<Tuple<string, string>>();
            var type = subValue.Value.Type.ToString();
            if (type == "String")
            {
                retval.Add(new Tuple<string, string>(subValue.Name, subValue.Value.ToString()));
            }
            else if (type == "Object")
            {
                // It's a nested object!
                // Parse it, and then combine the key/value
                // into one!
                foreach (Newtonsoft.Json.Linq.JObject jo in subValue.Children())
                {
                    Newtonsoft.Json.Linq.JToken propertyValue = null;
                    // TryGetValue leaves the token null when the key is missing, and then no
                    // ClassName pair is added.
                    jo.TryGetValue("ClassName", out propertyValue);
                    if (propertyValue != null)
                    {
                        string val = propertyValue.ToString();
                        retval.Add(new Tuple<string, string>("ClassName", val));
                    }
                }
            }
            // A string property is already added above.
            if (type != "String")
                retval.Add(new Tuple<string, string>(subValue.Name, subValue.Value.ToString()));
            return retval;
        }

        // Parse a JSON object. I.e. a new rule, a new condition, etc.
        public List<Tuple<string, string>> parseJsonObject(Newtonsoft.Json.Linq.JToken value)
        {
            List<Tuple<string, string>> retval = new List<Tuple<string, string>>();
            // String properties become name/value pairs, and values of other types, such as
            // numbers, booleans or arrays, are skipped. An object-valued property is parsed
            // recursively and its pairs are joined with "/" using Tuple's "(a, b)" text. For
            // example, {"ClassName":"Foo","Kind":"x"} becomes ("ClassObject","(ClassName,
            // Foo)/(Kind, x)"), and the property's own name is dropped.
            foreach (Newtonsoft.Json.Linq.JToken data in value.Children())
            {
                // Compares the exact runtime type name, so a subclass of JProperty or JObject
                // would not match either branch.
                var name = data.GetType().ToString();
                if (name == "Newtonsoft.Json.Linq.JProperty")
                {
                    var property = data as Newtonsoft.Json.Linq.JProperty;
                    if (property != null)
                    {
                        var type = property.Value.Type.ToString();
                        if (type == "String")
                        {
                            retval.Add(new Tuple<string, string>(property.Name, property.Value.ToString()));
                        }
                        else if (type == "Object")
                        {
                            foreach (Newtonsoft.Json.Linq.JToken jo in data.Children())
                            {
                                List<Tuple<string, string>> subValue = parseJsonObject(jo);
                                string combinedValue = string.Join("/", subValue);
                                retval.Add(new Tuple<string, string>("ClassObject", combinedValue));
                            }
                        }
                    }
                }
                else if (name == "Newtonsoft.Json.Linq.JObject")
                {
                    foreach (Newtonsoft.Json.Linq.JToken jo in data.Children())
                    {
                        List<Tuple<string, string>> subValue = parseJsonObject(jo);
                        string combinedValue = string.Join("/", subValue);
                        retval.Add(new Tuple<string, string>("ClassObject", combinedValue));
                    }
                }
            }
            return retval;
        }

        // Add a Simile class object
        public ClassObject createNewObject(Newtonsoft.Json.Linq.JObject objectValue, bool addToTree)
        {
            ClassObject retval = null;
            // An object with no "ClassName" key gives null, and no class is built for it.
            string className = objectValue["ClassName"]?.ToString();
            if (className == "EntityType")
            {
                Console.WriteLine();
            }
            if (className != null)
            {
                // An object without a class name never gets this far, and the method then returns
                // null without storing anything.
                retval = new ClassObject(className, _parentViewModel.SimileClasses);
            }
            if (retval != null)
            {
                // Only array-valued properties contribute members. For example,
                // {"ClassName":"Car","Fields":[{"speed":"int"},{"owner":{"ClassName":"Person"}}]}
                // gives Car an Integer property "speed" and a "owner" property holding a nested
                // Person object.
                foreach (var property in objectValue.Properties())
                {
                    var type = property.Value.Type.ToString();
                    if (type == "Array")
                    {
                        // Each array element must be an object, otherwise the cast throws; the
                        // exception propagates to importFromFile's catch.
                        Newtonsoft.Json.Linq.JArray Data = Newtonsoft.Json.Linq.JArray.Parse(property.Value.ToString());
                        foreach (Newtonsoft.Json.Linq.JObject value in Data.Children())
                        {
                            foreach (var childProperty in value.Properties())
                            {
                                string key = childProperty.Name;
                                string val = childProperty.Value.ToString();
                                string childType = childProperty.Value.Type.ToString();
                                if (childType == "Object")
                                {
                                    Newtonsoft.Json.Linq.JObject nestedObject = (Newtonsoft.Json.Linq.JObject)childProperty.Value;
                                    // Empty nested objects are skipped, and a nested object
                                    // without a class name returns null and is not added.
                                    if (nestedObject.Count != 0)
                                    {
                                        ClassObject subObject = createNewObject(nestedObject, false);
                                        if (subObject != null)
                                            retval.addProperty(subObject, key);
                                    }
                                }
                                else if (childType == "String")
                                {
                                    // Maps the primitive names onto Integer, Boolean and Double,
                                    // so int and long both become Integer and float becomes
                                    // Double. Any other string, such as a class name, passes
                                    // through unchanged, and non-string, non-object values add no
                                    // property.
                                    if (val == "int" || val == "long")
                                    {
                                        val = "Integer";
                                    }
                                    else if (val == "boolean")
                                    {
                                        val = "Boolean";
                                    }
                                    else if (val == "double" || val == "float")
                                    {
                                        val = "Double";
                                    }

                                    retval.addProperty(val, key);
                                }
                                Console.WriteLine();
                            }
                        }
                    }
                }
            }

            // Recursive calls pass false, so nested objects are reachable only through their
            // parent's properties and never appear in the dictionary on their own.
            if (addToTree && retval != null)
            {
                _importedClassObjects[retval.ClassName] = retval;
            }
            return retval;
        }
    }
}
