/*
 * Reads a JSON file whose top level is an array of objects and turns each object that has a
 * "ClassName" key into a ClassObject, built against the parent view model's SimileClasses.
 * importFromFile is the entry point: it parses the whole file and passes each element to
 * createNewObject with addToTree set, so top-level classes land in a dictionary keyed by class
 * name. createNewObject takes fields only from array-valued properties, mapping primitive type
 * names onto workbench type names, and builds nested objects without storing them.
 * parseJsonProperty and parseJsonObject are separate helpers that flatten tokens into name/value
 * pairs. clearImportedData empties the three dictionaries exposed by the getters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimileWorkbench.Importer
{
    class JSONimporter
    {
        private Dictionary<String, Rule> _importedRules;
        /// <summary>
        /// Source of the SimileClasses collection handed to every ClassObject built here.
        /// </summary>
        private readonly WorkbenchViewModel _parentViewModel;
        private Dictionary<String, Enum> _importedEnums;
        /// <summary>
        /// Keyed by ClassName, so a later object with the same class name replaces the earlier
        /// entry.
        /// </summary>
        private Dictionary<String, ClassObject> _importedClassObjects;

        public JSONimporter(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;
            _importedRules = new Dictionary<string, Rule>();
            _importedEnums = new Dictionary<string, Enum>();
            _importedClassObjects = new Dictionary<String, ClassObject>();
        }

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
        /// Clears the same dictionary instances the getters return, so references a caller already
        /// holds also become empty.
        /// </summary>
        public void clearImportedData()
        {
            _importedRules.Clear();
            _importedEnums.Clear();
            _importedClassObjects.Clear();
        }

        /// <summary>
        /// Returns false on any exception from opening, reading, parsing or building. Objects
        /// stored before the failure stay in ImportedClassObjects, because nothing here removes
        /// them.
        /// </summary>
        public bool importFromFile(String filename)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filename))
                {
                    var jsonFile = reader.ReadToEnd();
                    // The top level must be an array; a top-level object makes Parse throw, and
                    // the catch turns that into false.
                    var jarray = JArray.Parse(jsonFile);
                    var children = jarray.Children();

                    // Each element is cast to JObject, so a number or string at the top level
                    // throws InvalidCastException and ends the import with false.
                    foreach (JObject objectValue in children)
                    {
                        createNewObject(objectValue, true);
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
        /// Example: "Name": "Foo" yields only (Name, Foo). An object value with "ClassName": "X"
        /// yields (ClassName, X) followed by (name, the object's full JSON text). Numbers, booleans
        /// and arrays yield just (name, text).
        /// </summary>
        public List<Tuple<string, string>> parseJsonProperty(JProperty subValue)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            var type = subValue.Value.Type.ToString();
            switch (type)
            {
                case "String":
                    {
                        result.Add(new Tuple<string, string>(subValue.Name, subValue.Value.ToString()));
                        break;
                    }
                case "Object":
                    {
                        JToken classNameToken;
                        var children = subValue.Children();
                        // A JProperty's only child is its value, which this case already knows is
                        // an object, so the loop runs once.
                        foreach (JObject nestedObject in children)
                        {
                            classNameToken = null;
                            nestedObject.TryGetValue("ClassName", out classNameToken);
                            if (classNameToken != null)
                            {
                                var className = classNameToken.ToString();
                                result.Add(new Tuple<string, string>("ClassName", className));
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            // A string value is already added by its case above.
            if (type != "String")
                result.Add(new Tuple<string, string>(subValue.Name, subValue.Value.ToString()));
            return result;
        }

        /// <summary>
        /// Only string-valued properties become pairs directly. Each object-valued property adds
        /// one "ClassObject" pair holding its flattened contents, and numbers, booleans and arrays
        /// are dropped.
        /// </summary>
        public List<Tuple<string, string>> parseJsonObject(JToken value)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            var children = value.Children();
            foreach (var child in children)
            {
                JProperty property;
                var childTypeName = child.GetType().ToString();
                // Dispatch compares the runtime type's full name as a string, so any other token
                // type falls to default and is skipped.
                switch (childTypeName)
                {
                    case "Newtonsoft.Json.Linq.JProperty":
                        {
                            property = child as JProperty;
                            if (property != null)
                            {
                                var type = property.Value.Type.ToString();
                                switch (type)
                                {
                                    case "String":
                                        {
                                            result.Add(new Tuple<string, string>(property.Name, property.Value.ToString()));
                                            break;
                                        }
                                    case "Object":
                                        {
                                            var grandchildren = child.Children();
                                            foreach (JToken grandchild in grandchildren)
                                            {
                                                var subValue = parseJsonObject(grandchild);
                                                // Tuple.ToString gives "(Name, Foo)", so two inner
                                                // pairs combine as "(Name, Foo)/(Type, Bar)"; an
                                                // empty inner list gives an empty string.
                                                var combinedValue = string.Join("/", subValue);
                                                result.Add(new Tuple<string, string>("ClassObject", combinedValue));
                                            }
                                            break;
                                        }
                                }
                            }
                            break;
                        }
                    // For an object element, each of its properties is passed back in. That
                    // property's only child is its value, so plain values there add nothing and
                    // only deeper objects are descended.
                    case "Newtonsoft.Json.Linq.JObject":
                        {
                            // a subobject without a property name
                            var grandchildren = child.Children();
                            foreach (JToken grandchild in grandchildren)
                            {
                                var subValue = parseJsonObject(grandchild);
                                var combinedValue = string.Join("/", subValue);
                                result.Add(new Tuple<string, string>("ClassObject", combinedValue));
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// With addToTree false, the object is built and returned but not stored. Nested calls
        /// below pass false and discard the result.
        /// </summary>
        public ClassObject createNewObject(JObject objectValue, bool addToTree)
        {
            ClassObject classObject = null;
            // A missing "ClassName" key gives null, and no class is built for that object.
            var className = objectValue["ClassName"]?.ToString();
            if (className == "EntityType")
            {
                Console.WriteLine();
            }
            if (className != null)
            {
                classObject = new ClassObject(className, _parentViewModel.SimileClasses);
            }

            if (classObject != null)
            {
                // Only array-valued properties add fields; top-level strings, including ClassName
                // itself, numbers and objects are passed over.
                foreach (var property in objectValue.Properties())
                {
                    var type = property.Value.Type.ToString();
                    switch (type)
                    {
                        case "Array":
                            {
                                // Re-parses the value's text into a new JArray with the same
                                // content.
                                var propertyChildData = JArray.Parse(property.Value.ToString());
                                // Each array element must be an object; any other element throws
                                // InvalidCastException, which reaches the catch in importFromFile.
                                foreach (JObject element in propertyChildData.Children())
                                {
                                    foreach (var childProperty in element.Properties())
                                    {
                                        var childPropertyName = childProperty.Name;
                                        var childPropertyValue = childProperty.Value.ToString();
                                        var childType = childProperty.Value.Type.ToString();
                                        if (childType == "Object")
                                        {
                                            var childObject = (JObject) childProperty.Value;
                                            // An empty {} is skipped. A non-empty object without
                                            // ClassName returns null from the recursive call and
                                            // contributes nothing.
                                            if (childObject.Count != 0)
                                            {
                                                createNewObject(childObject, false);
                                            }
                                        }
                                        else if (childType == "String")
                                        {
                                            // Example: {"age": "int"} becomes
                                            // addProperty("Integer", "age"), with the type first
                                            // and the name second. Strings not listed here, such
                                            // as "String", pass through unchanged.
                                            if (childPropertyValue == "int" || childPropertyValue == "long")
                                            {
                                                childPropertyValue = "Integer";
                                            }
                                            else if (childPropertyValue == "boolean")
                                            {
                                                childPropertyValue = "Boolean";
                                            }
                                            else if (childPropertyValue == "double" || childPropertyValue == "float")
                                            {
                                                childPropertyValue = "Double";
                                            }
                                            classObject.addProperty(childPropertyValue, childPropertyName);
                                        }
                                        System.Console.WriteLine();
                                    }
                                }
                                break;
                            }
                    }
                }
            }

            // Indexer assignment rather than Add, so a repeated class name overwrites instead of
            // throwing.
            if (addToTree && classObject != null)
                _importedClassObjects[classObject.ClassName] = classObject;
            return classObject;
        }
    }
}
