/*
 * Imports an IXS description through a native library: the native side parses a file or a string,
 * then hands back each parsed element by index as JSON text, which this class reads into a
 * StringBuilder, parses with Newtonsoft's JObject and turns into workbench model objects held in
 * dictionaries and lists. Rules are built first, and tactics and state transitions are then
 * attached to the rule named by their parent concept. Object definitions are parsed before object
 * instances, so each instance can be seeded with its class's members. Results pile up across
 * imports until clearImportedData empties them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace SimileWorkbench.Importer
{
    /// <summary>
    /// Rules, enums and class objects are keyed by name, so a later record with the same name
    /// merges into or replaces an earlier one, while instances and 3D point and segment info are
    /// appended.
    /// </summary>
    public class IXSImporter
    {
        #region External C++ Functions for parsing and getting parsed elements

        /// <summary>
        /// These functions take no handle, so the count and element getters read state the native
        /// library kept from its latest parse.
        /// </summary>
        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool parseIXSFile([MarshalAs(UnmanagedType.LPStr)] String fileName);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool parseIXSFileFromString([MarshalAs(UnmanagedType.LPStr)] String ixsStream);

        /// <summary>
        /// Each getter copies the element at the given index, as JSON text, into the caller's
        /// StringBuilder, with bufferSize passed along as that builder's size; the methods below
        /// then parse whatever text the builder holds.
        /// </summary>
        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedRule(int ruleIndex, StringBuilder ruleInfo, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedEnum(int enumIndex, StringBuilder enumBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedObject(int objectIndex, StringBuilder objectBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedTactic(int tacticIndex, StringBuilder tacticBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedTransition(int transitionIndex, StringBuilder transitionBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedLineSegmentInfo(int segmentIndex, StringBuilder segmentBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedClipsPointInfo(int pointIndex, StringBuilder pointBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool getImportedObjectInstance(int objectIndex, StringBuilder objectBuffer, int bufferSize);

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getEnumCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getRuleCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getObjectCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getTacticCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getTransitionCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getLineSegment3DCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getPoint3DCount();

        [DllImport("Simile_Interface_CSharp")]
        public static extern int getObjectInstanceCount();

        #endregion

        private String[] _parserKeywords = { "Enum", "Rule", "Object", "Tactic", "State_Transition", "StateTransition", null };

        /// <summary>
        /// Every model object created later is bound to a container taken from vm, such as
        /// SimileEnums or SimileClasses, so vm must not be null when an import runs.
        /// </summary>
        public IXSImporter(WorkbenchViewModel vm)
        {
            _parentViewModel = vm;

            _importedRules = new Dictionary<String, Rule>();
            // Enum here names the workbench type in the enclosing namespace, which C# finds before
            // System.Enum from the using directive.
            _importedEnums = new Dictionary<String, Enum>();
            _importedClassObjects = new Dictionary<String, ClassObject>();
            _importedMessageTactics = new List<MessageTactic>();
            _importedStateTransitions = new List<StateTransition>();
            _importedAudioTactics = new List<AudioTactic>();
            _importedObjectInstances = new List<ObjectInstance>();

            _importedPointInfo = new List<Point3DInfo>();
            _importedSegmentInfo = new List<LineSegment3DInfo>();
        }

        /// <summary>
        /// The properties return the live collections themselves, so callers holding them see every
        /// later import and clear.
        /// </summary>
        public Dictionary<String, Rule> ImportedRules { get { return _importedRules; } }
        private Dictionary<String, Rule> _importedRules;
        public Dictionary<String, Enum> ImportedEnums { get { return _importedEnums; } }
        private Dictionary<String, Enum> _importedEnums;
        public Dictionary<String, ClassObject> ImportedClassObjects { get { return _importedClassObjects; } }
        private Dictionary<String, ClassObject> _importedClassObjects;
        private List<MessageTactic> _importedMessageTactics;
        private List<AudioTactic> _importedAudioTactics;
        private List<StateTransition> _importedStateTransitions;
        public List<ObjectInstance> ImportedObjectInstances { get { return _importedObjectInstances; } }
        private List<ObjectInstance> _importedObjectInstances;
        public List<Point3DInfo> ImportedPointInfo { get { return _importedPointInfo; } }
        private List<Point3DInfo> _importedPointInfo;
        public List<LineSegment3DInfo> ImportedSegmentInfo { get { return _importedSegmentInfo; } }
        private List<LineSegment3DInfo> _importedSegmentInfo;


        private readonly WorkbenchViewModel _parentViewModel;


        /// <summary>
        /// Without this call, a new import merges rules with the same concept name into the
        /// existing ones, replaces same-named enums and classes, and appends instances and 3D info
        /// to the old ones.
        /// </summary>
        public void clearImportedData()
        {
            _importedRules.Clear();
            _importedEnums.Clear();
            _importedClassObjects.Clear();
            _importedObjectInstances.Clear();
            _importedPointInfo.Clear();
            _importedSegmentInfo.Clear();
        }


        /// <summary>
        /// Returns false when the native parse reports failure or throws a SystemException, such as
        /// a missing library or entry point, and converts the parsed elements only on success.
        /// Errors raised while reading the JSON in parseImportedData are not caught here and reach
        /// the caller.
        /// </summary>
        public bool importFromFile(String filename)
        {
            bool success = false;
            try
            {
                success = parseIXSFile(filename);
            }
            catch (System.SystemException)
            {
                
            }

            if (success)
            {
                parseImportedData();
            }

            return success;
        }


        /// <summary>
        /// Works as importFromFile but hands the IXS text itself to the native parser; stream is
        /// passed by ref yet only read.
        /// </summary>
        public bool importFromString(ref String stream)
        {
            bool success = false;
            try
            {
                success = parseIXSFileFromString(stream);
            }
            catch (System.SystemException)
            {

            }

            if (success)
            {
                parseImportedData();
            }

            return success;
        }


        /// <summary>
        /// The order matters: tactics and transitions look up rules by parent concept, so
        /// parseRules must come first, and parseObjectInstances reads the class members that
        /// parseObjectDefinitions stores.
        /// </summary>
        private void parseImportedData()
        {
            /// Parse Rules
            parseRules();

            /// Parse Tactics
            parseTactics();

            parseEnums();
            parseStateTransitions();
            parseObjectDefinitions();

            parseSegmentInfo();
            parseObjectInstances();
            parsePointInfo();

        }



        /// <summary>
        /// Builds or extends one Rule per conceptName. Each record carries one transition,
        /// at_expectation, above_expectation or below_expectation, with its conditions, a default
        /// state and an optional output, so several records with the same concept fill different
        /// parts of one Rule. For example, records for concept X with at_expectation and then
        /// below_expectation end as a single rule X holding both condition sets.
        /// </summary>
        private void parseRules()
        {
            int ruleCount = getRuleCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < ruleCount; ++i)
            {
                buffer.Clear();
                /// Get and Parse the Ruleset from C++
                getImportedRule(i, buffer, 4096);
                JObject jsonImportedRule = JObject.Parse(buffer.ToString());
                Rule newRule;

                /// Get the concept
                String importedConcept = jsonImportedRule.Value<string>("conceptName") ?? "";
                // A record without a concept name is skipped entirely, so no rule is stored from
                // it.
                if (importedConcept.Length > 0)
                {
                    // Reusing the stored rule is what lets later records for the same concept add
                    // to it instead of replacing it.
                    if (_importedRules.ContainsKey(importedConcept))
                    {
                        newRule = _importedRules[importedConcept];
                    }
                    else
                    {
                        newRule = new Rule(_parentViewModel, null);
                        newRule.RuleName = importedConcept;
                    }

                    /// Get the transition function
                    String transition = jsonImportedRule.Value<string>("Transition") ?? "";

                    // A record with no Transition still stores the rule, creating it if new, but
                    // adds no conditions or default.
                    if (transition.Length > 0)
                    {
                        /// Add the conditions
                        JToken expConditions;
                        jsonImportedRule.TryGetValue("Values", out expConditions);
                        // A missing or empty "Values" list adds no conditions.
                        for (JToken cond = expConditions?.First; cond != null; cond = cond.Next)
                        {
                            String leftHandArg = cond.Value<string>("leftHandArgument") ?? "";
                            String rightHandArg = cond.Value<string>("rightHandArgument") ?? "";
                            // Only these two exact spellings are lowered; TRUE or true pass
                            // through as given.
                            if (rightHandArg == "True")
                            {
                                rightHandArg = "true";
                            }
                            else if (rightHandArg == "False")
                            {
                                rightHandArg = "false";
                            }
                            String argOp = cond.Value<string>("argumentOperator") ?? "";
                            String condOp = cond.Value<string>("conditionalOperator") ?? "";

                            int argOpCode = Rule.getOperatorCodeFromString(argOp);
                            int condOpCode = Rule.getOperatorCodeFromString(condOp);

                            // An unrecognized transition name drops its conditions here and its
                            // default below, yet the rule itself is still stored.
                            switch (transition)
                            {
                                case "at_expectation":
                                    newRule.addAtExpectationCondition(argOpCode, condOpCode, leftHandArg, rightHandArg);
                                    break;
                                case "above_expectation":
                                    newRule.addAboveExpectationCondition(argOpCode, condOpCode, leftHandArg, rightHandArg);
                                    break;
                                case "below_expectation":
                                    newRule.addBelowExpectationCondition(argOpCode, condOpCode, leftHandArg, rightHandArg);
                                    break;
                            }
                        }

                        // The output command is added only alongside a default state, so an output
                        // with no Default is dropped. For output Hello the command text is Output(
                        // "Hello" ), with the text placed between the quotes as it stands.
                        String defaultCond = jsonImportedRule.Value<string>("Default") ?? "";
                        if (defaultCond.Length > 0)
                        {
                            String outputString = jsonImportedRule.Value<string>("output") ?? "";
                            switch (transition)
                            {
                                case "at_expectation":
                                    newRule.AtExpectationConditions.DefaultState = defaultCond;
                                    if (outputString.Length > 0)
                                    {
                                        newRule.addAtExpectationCommand("Output( \"" + outputString + "\" )");
                                    }
                                    break;
                                case "above_expectation":
                                    newRule.AboveExpectationConditions.DefaultState = defaultCond;
                                    if (outputString.Length > 0)
                                    {
                                        newRule.addAboveExpectationCommand("Output( \"" + outputString + "\" )");
                                    }
                                    break;
                                case "below_expectation":
                                    newRule.BelowExpectationConditions.DefaultState = defaultCond;
                                    if (outputString.Length > 0)
                                    {
                                        newRule.addBelowExpectationCommand("Output( \"" + outputString + "\" )");
                                    }
                                    break;
                            }
                        }
                    }

                    // For a new rule RuleName equals the concept, so a second record with that
                    // concept finds and extends it.
                    _importedRules[newRule.RuleName] = newRule;


                }
            }
        }


        /// <summary>
        /// Each record becomes a new Enum named by ObjectName, or unnamedEnum when that key is
        /// missing, with one member per entry of Values. A later record with the same name replaces
        /// the earlier enum, so two unnamed enums leave only the last.
        /// </summary>
        private void parseEnums()
        {
            int enumCount = getEnumCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < enumCount; ++i)
            {
                buffer.Clear();
                /// Get and Parse the Enum from C++
                getImportedEnum(i, buffer, buffer.Capacity);
                JObject jsonImportedEnum = JObject.Parse(buffer.ToString());
                Enum newEnum = new Enum(_parentViewModel.SimileEnums);

                String enumName = jsonImportedEnum.Value<string>("ObjectName");
                if (enumName != null)
                {
                    newEnum.EnumName = enumName;
                }
                else
                {
                    newEnum.EnumName = "unnamedEnum";
                }

                JToken enumMembers;
                if (jsonImportedEnum.TryGetValue("Values", out enumMembers))
                {
                    // For a plain JSON string entry ToString gives the text without quotes; any
                    // other entry is added as its ToString text.
                    for (JToken member = enumMembers.First; member != null; member = member.Next)
                    {
                        newEnum.addMember(member.ToString());
                    }
                }

                _importedEnums[newEnum.EnumName] = newEnum;
            }
        }



        /// <summary>
        /// Attaches a transition to an existing rule. Values is a list of one-property objects; for
        /// example [{"Parent":"X"},{"FromState":"A"},{"ToState":"B"},{"TransTac":"T"}] adds a
        /// transition from A to B with tactic T to rule X. Other keys are ignored, a repeated key
        /// keeps its last value, and a record whose parent is missing or names no imported rule is
        /// dropped.
        /// </summary>
        private void parseStateTransitions()
        {
            int transitionCount = getTransitionCount();
            StringBuilder buffer = new StringBuilder(4069);
            for (int i = 0; i < transitionCount; ++i)
            {
                buffer.Clear();
                getImportedTransition(i, buffer, buffer.Capacity);
                String parent = "";
                String fromState = "";
                String toState = "";
                String tactic = "";

                JObject jsonTransition = JObject.Parse(buffer.ToString());
                JToken values;
                if (jsonTransition.TryGetValue("Values", out values))
                {
                    // An entry that is not an object with a property makes the key lookup throw,
                    // ending the import with an exception.
                    for (JToken dataResult = values.First; dataResult != null; dataResult = dataResult.Next)
                    {
                        // Each entry holds one property; its name is the field's key.
                        String key = ((JProperty)dataResult.First).Name;
                        if (key == "Parent")
                        {
                            parent = dataResult.Value<string>("Parent");
                        }
                        else if (key == "FromState")
                        {
                            fromState = dataResult.Value<string>("FromState");
                        }
                        else if (key == "ToState")
                        {
                            toState = dataResult.Value<string>("ToState");
                        }
                        else if (key == "TransTac")
                        {
                            tactic = dataResult.Value<string>("TransTac");
                        }

                    }

                    // Because parseRules ran first, every rule from this import is already
                    // present; a missing Parent leaves parent empty, and parseRules skips records
                    // with an empty concept name.
                    if (_importedRules.ContainsKey(parent))
                    {
                        Rule toAdd = _importedRules[parent];
                        toAdd.addNewTransition(fromState, toState, tactic);
                    }
                }
            }
        }


        /// <summary>
        /// Reads each tactic record and adds it to the rule named by its Parent field. A non-empty
        /// Audio field makes it an audio tactic and any Message is then ignored; otherwise it is a
        /// message tactic. For example, Parent X with Audio beep.wav adds an audio tactic with file
        /// beep.wav to rule X. A record with no Values, or whose parent is not an imported rule,
        /// adds nothing.
        /// </summary>
        private void parseTactics()
        {
            int tacticCount = getTacticCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < tacticCount; ++i)
            {
                buffer.Clear();
                getImportedTactic(i, buffer, buffer.Capacity);

                JObject jsonImportedTactic = JObject.Parse(buffer.ToString());
                JToken values;
                if (jsonImportedTactic.TryGetValue("Values", out values))
                {
                    String parentConcept = "";
                    String tacticName = "";
                    String message = "";
                    
                    String tacticType = "";
                    String tacticDKFStrategyHandler = "";
                    String tacticDKFKeyName = "";
                    String tacticAudioFile = "";
                    
                    // The record's ObjectName, not a field inside Values, gives the tactic's name.
                    tacticName = jsonImportedTactic.Value<string>("ObjectName") ?? "";

                    for (JToken dataResult = values.First; dataResult != null; dataResult = dataResult.Next)
                    {
                        // Each entry holds one property; its name is the field's key.
                        String arg = ((JProperty)dataResult.First).Name;
                        // Fields are matched by exact key; unknown keys are skipped and a repeated
                        // key keeps its last value.
                        if (arg == "Parent")
                        {
                            parentConcept = dataResult.Value<string>("Parent");
                        }
                        else if (arg == "Message")
                        {
                            message = dataResult.Value<string>("Message");
                        }
                        else if (arg == "Type")
                        {
                            tacticType = dataResult.Value<string>("Type");
                        }
                        else if (arg == "DKFStrategyHandler")
                        {
                            tacticDKFStrategyHandler = dataResult.Value<string>("DKFStrategyHandler");
                        }
                        else if (arg == "DKFKeyName")
                        {
                            tacticDKFKeyName = dataResult.Value<string>("DKFKeyName");
                        }
                        else if (arg == "Audio")
                        {
                            tacticAudioFile = dataResult.Value<string>("Audio");
                        }
                    }

                    // Tactics whose parent concept is not yet a rule are lost, which is why
                    // parseRules runs first.
                    if (_importedRules.ContainsKey(parentConcept))
                    {
                        Rule parentRule = _importedRules[parentConcept];

                        if (tacticAudioFile.Length > 0)
                        {
                            parentRule.RuleTactics.addAudioTactic(tacticName, tacticType, tacticAudioFile, tacticDKFKeyName, tacticDKFStrategyHandler);
                        }
                        else
                        {
                            parentRule.RuleTactics.addMessageTactic(tacticName, tacticType, message, tacticDKFKeyName, tacticDKFStrategyHandler);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Creates a ClassObject for each named record that has Values and stores it by class name,
        /// replacing any earlier class of that name. Each Values entry is a one-property object
        /// mapping an attribute name to its type name, read back from its JSON text rather than
        /// through the token API.
        /// </summary>
        private void parseObjectDefinitions()
        {
            int objCount = getObjectCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < objCount; ++i)
            {
                buffer.Clear();

                getImportedObject(i, buffer, buffer.Capacity);
                JObject jsonImportedObject = JObject.Parse(buffer.ToString());

                /// Get the object name
                String objName = jsonImportedObject.Value<string>("ObjectName") ?? "";
                

                if (objName.Length > 0)
                {
                    ClassObject newClass = new ClassObject(objName, _parentViewModel.SimileClasses);

                    JToken attributes;
                    if (jsonImportedObject.TryGetValue("Values", out attributes))
                    {
                        /// Get the Object Attributes
                        for (JToken attribute = attributes.First; attribute != null; attribute = attribute.Next)
                        {
                            String attributeType, attributeName;
                            // For an entry printed as {"speed": "Double"} the first quoted string
                            // gives the name speed, and the first quoted string after the first
                            // colon gives the type Double.
                            int foundIndex = attribute.ToString().IndexOf(':');
                            int firstQuotePos = attribute.ToString().IndexOf('"', 0);
                            int lastQuotePos = attribute.ToString().IndexOf('"', firstQuotePos+1);
                            attributeName = attribute.ToString().Substring(firstQuotePos+1, lastQuotePos - firstQuotePos - 1);

                            firstQuotePos = attribute.ToString().IndexOf('"', foundIndex);
                            lastQuotePos = attribute.ToString().IndexOf('"', firstQuotePos + 1);
                            attributeType = attribute.ToString().Substring(firstQuotePos + 1, lastQuotePos - firstQuotePos - 1);

                            newClass.addProperty(attributeType, attributeName);
                        }

                        /// Add the object into the container
                        _importedClassObjects[newClass.ClassName] = newClass;
                    }
                }


            }
        }


        /// <summary>
        /// Each record becomes a LineSegment3DInfo holding the names given for the start and end on
        /// each axis; a missing key yields an empty name. Records are appended in native order with
        /// no check for duplicate names.
        /// </summary>
        private void parseSegmentInfo()
        {
            int segCount = getLineSegment3DCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < segCount; ++i)
            {
                buffer.Clear();
                getImportedLineSegmentInfo(i, buffer, buffer.Capacity);
                JObject jsonImportedObject = JObject.Parse(buffer.ToString());

                var importedSegmentInfo = new LineSegment3DInfo(_parentViewModel.SegmentInfoContainer);
                importedSegmentInfo.SegmentName = jsonImportedObject.Value<string>("Name") ?? "";
                importedSegmentInfo.XStartName = jsonImportedObject.Value<string>("X Start Name") ?? "";
                importedSegmentInfo.XEndName = jsonImportedObject.Value<string>("X End Name") ?? "";
                importedSegmentInfo.YStartName = jsonImportedObject.Value<string>("Y Start Name") ?? "";
                importedSegmentInfo.YEndName = jsonImportedObject.Value<string>("Y End Name") ?? "";
                importedSegmentInfo.ZStartName = jsonImportedObject.Value<string>("Z Start Name") ?? "";
                importedSegmentInfo.ZEndName = jsonImportedObject.Value<string>("Z End Name") ?? "";

                _importedSegmentInfo.Add(importedSegmentInfo);
            }
        }

        /// <summary>
        /// Works like parseSegmentInfo for single points, with one location name per axis; missing
        /// keys become empty strings and every record is appended.
        /// </summary>
        private void parsePointInfo()
        {
            int pointCount = getPoint3DCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < pointCount; ++i)
            {
                buffer.Clear();
                getImportedClipsPointInfo(i, buffer, buffer.Capacity);
                JObject jsonImportedObject = JObject.Parse(buffer.ToString());

                var importedPointInfo = new Point3DInfo(_parentViewModel.PointInfoContainer);
                importedPointInfo.PointName = jsonImportedObject.Value<string>("Name") ?? "";
                importedPointInfo.XLocationName = jsonImportedObject.Value<string>("X Location") ?? "";
                importedPointInfo.YLocationName = jsonImportedObject.Value<string>("Y Location") ?? "";
                importedPointInfo.ZLocationName = jsonImportedObject.Value<string>("Z Location") ?? "";


                _importedPointInfo.Add(importedPointInfo);
            }
        }

        /// <summary>
        /// Builds an ObjectInstance per record whose class name is in Name. The instance is first
        /// seeded with every member of that class with an empty value, then the Values pairs fill
        /// them in, with Id giving the instance's name. For example, class Car with members speed
        /// and color and Values [{"Id":"car1"},{"speed":"5"}] gives instance car1 with speed 5 and
        /// color empty.
        /// </summary>
        private void parseObjectInstances()
        {
            int objCount = getObjectInstanceCount();
            StringBuilder buffer = new StringBuilder(4096);
            for (int i = 0; i < objCount; ++i)
            {
                buffer.Clear();

                getImportedObjectInstance(i, buffer, buffer.Capacity);
                JObject jsonImportedObject = JObject.Parse(buffer.ToString());

                ObjectInstance newInstance = new ObjectInstance(_parentViewModel.ObjectInstancesContainer);

                /// Get the object class type:
                newInstance.ObjectType = jsonImportedObject.Value<string>("Name") ?? "";
                // A missing "Name" value gives an instance of no known class.
                if (_importedClassObjects.ContainsKey(newInstance.ObjectType))
                {
                    // Seeding uses the classes stored by parseObjectDefinitions, including ones
                    // left from earlier imports that were not cleared; with no matching class the
                    // instance gets no data members.
                    ClassObject obj = _importedClassObjects[newInstance.ObjectType];
                    for (int j = 0; j < obj.ClassMembers.Count; j++)
                    {
                        newInstance.ObjectData.Add(new ObjectInstance.InstanceDataMember(obj.ClassMembers[j].MemberName, ""));
                    }
                }

                /// Now get the members
                List<KeyValuePair<String, String>> members = new List<KeyValuePair<String, String>>();
                JToken attributes;
                // Records without Values are not added to the instance list.
                if (jsonImportedObject.TryGetValue("Values", out attributes))
                {
                    /// Get the Instance attribute: first it's the type, then the key-value members
                    for (JToken attribute = attributes.First; attribute != null; attribute = attribute.Next)
                    {
                        String memberName, memberValue;
                        // Reads the first quoted string as the member name, cuts it out of the
                        // text, then reads the next quoted string as the value, so the value must
                        // be a JSON string; for {"speed": "5"} this gives speed and 5.
                        String curAttribute = attribute.ToString();

                        int foundIndex = curAttribute.IndexOf('"');
                        int endIndex = curAttribute.IndexOf('"', foundIndex+1);
                        memberName = curAttribute.Substring(foundIndex+1, endIndex - foundIndex - 1);
                        curAttribute = curAttribute.Remove(foundIndex, endIndex-foundIndex+1);

                        foundIndex = curAttribute.IndexOf('"');
                        endIndex = curAttribute.IndexOf('"', foundIndex + 1);
                        memberValue = curAttribute.Substring(foundIndex + 1, endIndex - foundIndex - 1);

                        members.Add(new KeyValuePair<String, String>(memberName, memberValue));
                    }

                    // Pairs whose key is neither Id nor a member seeded from the class are
                    // dropped.
                    for (int mem = 0; mem < members.Count; ++mem)
                    {
                        if (members[mem].Key == "Id")
                        {
                            newInstance.ObjectName = members[mem].Value;
                        }
                        else
                        {
                            // Every data member whose name matches receives the value, and a later
                            // pair with the same key overwrites an earlier one.
                            for (int instMem = 0; instMem < newInstance.ObjectData.Count; ++instMem)
                            {
                                if (newInstance.ObjectData[instMem].MemberName == members[mem].Key)
                                {
                                    newInstance.ObjectData[instMem].MemberValue = members[mem].Value;
                                }
                            }
                        }
                    }


                    /// Add the object into the container
                    _importedObjectInstances.Add(newInstance);
                }


            }
        }
    }
}
