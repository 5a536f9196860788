/*
 * Models a rule, or a concept nested under another rule, as three condition groups for at, above
 * and below expectation, together with tactics, state transitions and nested child rules.
 * Conditions added through the add methods go into their group and into one flat list; removing a
 * condition from that list fires Rule_CollectionChanged, which drops it from its group as well.
 * WPF list views group these collections by ConditionLevel for display. writeData turns each
 * non-empty group into a named text block and then recurses into nested rules, while static
 * helpers map operators between text and OPERATORS codes.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using System.IO;

using SimileWorkbench.Commands;

namespace SimileWorkbench
{
    /// <summary>
    /// Raises PropertyChanged only for RuleName, DefaultAssessment and EndConcept; the other
    /// settable properties change silently.
    /// </summary>
    public class Rule : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// parent defaults to null and is stored as ParentRule. It is read once here to bind
        /// RemoveNestedConceptCommand, so a later ParentRule change, such as the one
        /// addNestedConcept makes, does not rebind the command.
        /// </summary>
        public Rule(WorkbenchViewModel vm, Rule parent = null)
        {
            _parentRule = parent;
            _parentViewModel = vm;

            _atExpectationConditions = new RuleCondition("At Expectation", this);
            _aboveExpectationConditions = new RuleCondition("Above Expectation", this);
            _belowExpectationConditions = new RuleCondition("Below Expectation", this);
            _stateTransitions = new ObservableCollection<StateTransition>();

            // The three groups are added in this order, which sets their order in RuleConditions
            // and in the view built over it below.
            _conditions = new ConditionsContainer(this);
            _conditions.RuleConditions.Add(_atExpectationConditions);
            _conditions.RuleConditions.Add(_aboveExpectationConditions);
            _conditions.RuleConditions.Add(_belowExpectationConditions);

            _tactics = new RuleTactics(this);
            _nestedConcepts = new NestedConceptContainer(this);

            // Gathers the conditions, tactics and nested-concept containers into one list, so a
            // single items source can show all three.
            _ruleViewCollection = new CompositeCollection();
            _ruleViewCollection.Add(_conditions);
            _ruleViewCollection.Add(_tactics);
            _ruleViewCollection.Add(_nestedConcepts);

            _conditionsList = new ObservableCollection<Condition>();
            // Subscribed before any condition exists, so every later removal from the flat list
            // reaches Rule_CollectionChanged.
            _conditionsList.CollectionChanged += this.Rule_CollectionChanged;
            _conditionsCollectionView = new ListCollectionView(_conditionsList);
            // Groups the flat condition list by each item's ConditionLevel property, so conditions
            // of the same level appear together.
            _conditionsCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ConditionLevel"));

            // A second view, over the RuleCondition groups themselves, grouped the same way.
            _ruleConditionsCollectionView = new ListCollectionView(_conditions.RuleConditions);
            _ruleConditionsCollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ConditionLevel"));

            // The command gets the parent rule when one was given, and otherwise this rule itself.
            RemoveNestedConceptCommand = new RemoveNestedConceptCommand(_parentViewModel, (_parentRule == null) ? this : _parentRule);

            // A list of nested rule names that parallels the nested-concept container;
            // addNestedConcept fills it and removeNestedConcept trims it.
            _nestedConceptNames = new ObservableCollection<string>();
        }

        #endregion

        #region Interface
        #region Members

        public ICommand RemoveNestedConceptCommand { get; set; }


        /// <summary>
        /// Nested rules are found by this exact name in removeNestedConcept, hasNestedConcept and
        /// getNestedConcept, and writeData turns its spaces into underscores.
        /// </summary>
        public string RuleName
        {
            get { return _ruleName; }
            set
            {
                _ruleName = value;
                OnPropertyChanged("RuleName");
            }
        }

        public string DefaultAssessment
        {
            get { return _defaultAssessment; }
            set
            {
                _defaultAssessment = value;
                OnPropertyChanged("DefaultAssessment");
            }
        }

        public bool EndConcept
        {
            get { return _endConcept; }
            set
            {
                _endConcept = value;
                OnPropertyChanged("EndConcept");
            }
        }

        public System.Collections.IList RuleViewCollection
        {
            get { return _ruleViewCollection; }
        }

        public RuleCondition AtExpectationConditions
        {
            get { return _atExpectationConditions; }
        }

        public RuleCondition AboveExpectationConditions
        {
            get { return _aboveExpectationConditions; }
        }

        public RuleCondition BelowExpectationConditions
        {
            get { return _belowExpectationConditions; }
        }

        public CollectionView ConditionsCollectionView
        {
            get { return _conditionsCollectionView; }
        }

        public CollectionView RuleConditionsCollectionView
        {
            get { return _ruleConditionsCollectionView; }
        }

        public WorkbenchViewModel ParentViewModel
        {
            get { return _parentViewModel; }
        }

        public RuleTactics RuleTactics
        {
            get { return _tactics; }
        }

        /// <summary>
        /// addNewTransition adds a transition here whenever it finds a tactic with the requested
        /// name.
        /// </summary>
        ObservableCollection<StateTransition> _stateTransitions;
        public ObservableCollection<StateTransition> StateTransitions
        {
            get { return _stateTransitions; }
        }

        public ConditionsContainer ConditionsContainer
        {
            get { return _conditions; }
        }

        public NestedConceptContainer NestedConceptsContainer
        {
            get { return _nestedConcepts; }
        }

        bool _isNestedConcept;
        public bool IsNestedConcept
        {
            get { return _isNestedConcept; }
            set { _isNestedConcept = value; }
        }

        /// <summary>
        /// Set from the constructor argument or by addNestedConcept; writeGIFTObjectStatements
        /// reads it for each nested rule's parent name.
        /// </summary>
        Rule _parentRule;
        public Rule ParentRule
        {
            get { return _parentRule; }
            set { _parentRule = value; }
        }

        ObservableCollection<string> _nestedConceptNames;
        public ObservableCollection<string> NestedConceptNames
        {
            get { return _nestedConceptNames; }
        }

        #endregion
        #region Operations

        /// <summary>
        /// Validates the operators, then records the condition twice: in the given group and in the
        /// flat list behind the grouped view. argOp must lie from AND up to but not including
        /// NUM_OPERATORS, while conditionOp is only bounded from above; out-of-range input is
        /// dropped without notice. The ref parameter lets callers pass the group fields directly,
        /// and the field itself is never reassigned.
        /// </summary>
        void addCondition(int argOp, int conditionOp, string leftHandArg, string rightHandArg, ref RuleCondition ruleCondition)
        {
            if (argOp < (int)OPERATORS.AND || argOp >= (int)OPERATORS.NUM_OPERATORS)
            {
                return;
            }

            if (conditionOp >= (int)OPERATORS.NUM_OPERATORS)
            {
                return;
            }

            Condition newCondition = new Condition(argOp, conditionOp, leftHandArg, rightHandArg, ruleCondition);

            ruleCondition.Conditions.Add(newCondition);
            _conditionsList.Add(newCondition);

            // Re-evaluates the grouping so the new condition shows under its level.
            _conditionsCollectionView.Refresh();
        }

        /// <summary>
        /// Commands are appended to the group's list with no checks, so empty or repeated commands
        /// are kept.
        /// </summary>
        void addCommand(string command, ref RuleCondition ruleCondition)
        {
            ruleCondition.Commands.Add(command);
        }

        /// <summary>
        /// Runs from Rule_CollectionChanged after the condition has already left the flat list, so
        /// only its group is touched. A condition whose Parent is none of this rule's three groups
        /// is ignored.
        /// </summary>
        void removeCondition(Condition condition)
        {
            RuleCondition parentCondition = condition.Parent;

            if (parentCondition == _atExpectationConditions)
            {
                _atExpectationConditions.Conditions.Remove(condition);
            }
            else if (parentCondition == _aboveExpectationConditions)
            {
                _aboveExpectationConditions.Conditions.Remove(condition);
            }
            else if (parentCondition == _belowExpectationConditions)
            {
                _belowExpectationConditions.Conditions.Remove(condition);
            }
        }

        /// <summary>
        /// Each of the six public add methods picks one group field and passes it by ref to the
        /// shared helper.
        /// </summary>
        public void addAboveExpectationCondition(int argOp, int conditionOp, string leftHandArg, string rightHandArg)
        {
            addCondition(argOp, conditionOp, leftHandArg, rightHandArg, ref _aboveExpectationConditions);
        }

        public void addBelowExpectationCondition(int argOp, int conditionOp, string leftHandArg, string rightHandArg)
        {
            addCondition(argOp, conditionOp, leftHandArg, rightHandArg, ref _belowExpectationConditions);
        }

        public void addAtExpectationCondition(int argOp, int conditionOp, string leftHandArg, string rightHandArg)
        {
            addCondition(argOp, conditionOp, leftHandArg, rightHandArg, ref _atExpectationConditions);
        }

        public void addAboveExpectationCommand(string command)
        {
            addCommand(command, ref _aboveExpectationConditions);
        }

        public void addAtExpectationCommand(string command)
        {
            addCommand(command, ref _atExpectationConditions);
        }

        public void addBelowExpectationCommand(string command)
        {
            addCommand(command, ref _belowExpectationConditions);
        }

        /// <summary>
        /// Returns false and adds nothing when any argument is empty or no tactic has the name
        /// tacticRef. If several tactics share that name, the first in TacticsCollection is used,
        /// and the transition holds the tactic object, not its name.
        /// </summary>
        public bool addNewTransition(string fromState, string toState, string tacticRef)
        {
            if (fromState.Length == 0 || toState.Length == 0 || tacticRef.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < _tactics.TacticsCollection.Count; i++)
            {
                if (_tactics.TacticsCollection[i].TacticName == tacticRef)
                {
                    StateTransition newTransition = new StateTransition(fromState, toState, _tactics.TacticsCollection[i]);
                    _stateTransitions.Add(newTransition);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Marks the rule as nested, points its parent at this rule and records it in both the
        /// container and the name list. The name is copied as it is now, so renaming the nested
        /// rule later leaves the old name in NestedConceptNames.
        /// </summary>
        public void addNestedConcept(ref Rule nestedConcept)
        {
            nestedConcept.IsNestedConcept = true;
            nestedConcept.ParentRule = this;

            _nestedConcepts.NestedConcepts.Add(nestedConcept);
            _nestedConceptNames.Add(nestedConcept.RuleName);
        }

        /// <summary>
        /// Removes the first nested rule whose name matches, and one equal entry from the name
        /// list; an empty name or no match changes nothing. The removed rule keeps its
        /// IsNestedConcept and ParentRule values.
        /// </summary>
        public void removeNestedConcept(string conceptName)
        {
            if (conceptName.Length == 0)
            {
                return;
            }

            for (int i = 0; i < _nestedConcepts.NestedConcepts.Count; i++)
            {
                if (_nestedConcepts.NestedConcepts[i].RuleName == conceptName)
                {
                    _nestedConceptNames.Remove(conceptName);
                    _nestedConcepts.NestedConcepts.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// A linear search by exact, case-sensitive name; a null or empty name, or an empty
        /// container, gives false. Only direct nested rules are searched, not their own nested
        /// rules.
        /// </summary>
        public bool hasNestedConcept(string conceptName)
        {
            if (conceptName == null || conceptName.Length == 0)
            {
                return false;
            }

            if (_nestedConcepts.NestedConcepts.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < _nestedConcepts.NestedConcepts.Count; i++)
            {
                if (_nestedConcepts.NestedConcepts[i].RuleName == conceptName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Does the same search as hasNestedConcept but returns the first matching rule, or null
        /// when none matches.
        /// </summary>
        public Rule getNestedConcept(string conceptName)
        {
            if (conceptName == null || conceptName.Length == 0)
            {
                return null;
            }

            if (_nestedConcepts.NestedConcepts.Count == 0)
            {
                return null;
            }

            for (int i = 0; i < _nestedConcepts.NestedConcepts.Count; i++)
            {
                if (_nestedConcepts.NestedConcepts[i].RuleName == conceptName)
                {
                    return _nestedConcepts.NestedConcepts[i];
                }
            }

            return null;
        }

        #endregion
        #endregion
        #region Implementation
        #region Attributes

        bool _endConcept;
        string _ruleName;
        string _defaultAssessment;

        RuleCondition _atExpectationConditions;
        RuleCondition _aboveExpectationConditions;
        RuleCondition _belowExpectationConditions;

        ConditionsContainer _conditions;
        RuleTactics _tactics;
        NestedConceptContainer _nestedConcepts;

        readonly WorkbenchViewModel _parentViewModel;

        System.Collections.ObjectModel.ObservableCollection<Condition> _conditionsList;
        CollectionView _conditionsCollectionView;
        CollectionView _ruleConditionsCollectionView;
        System.Collections.IList _ruleViewCollection;

        #endregion
        #region Methods

        /// <summary>
        /// Builds the whole text, nested rules included, into one string before a single Write.
        /// </summary>
        public void writeData(ref StreamWriter writer)
        {
            string output = "";
            writeData(ref output);
            writer.Write(output);
        }

        /// <summary>
        /// Emits one block per non-empty group, in the order at, above, below, then appends each
        /// nested rule's own output, which recurses through any deeper nesting. A block name joins
        /// the rule name with the group's level: spaces become underscores in both, and only the
        /// level is lowercased. For example, RuleName "Speed Check" with ConditionLevel "At
        /// Expectation" gives Rule "Speed_Check_at_expectation". A rule whose groups are all empty
        /// writes nothing for itself.
        /// </summary>
        public void writeData(ref string outputString)
        {
            string conditionDelim;
            string ruleName = _ruleName;
            ruleName = ruleName.Replace(' ', '_');

            if (_atExpectationConditions.Conditions.Count > 0)
            {
                conditionDelim = '_' + _atExpectationConditions.ConditionLevel.ToLower();
                conditionDelim = conditionDelim.Replace(' ', '_');
                outputString += "Rule \"" + ruleName + conditionDelim + "\"" + "\n";
                outputString += "{\n";
                _atExpectationConditions.writeData(ref outputString);
                outputString += "}\n\n";
            }

            if (_aboveExpectationConditions.Conditions.Count > 0)
            {
                conditionDelim = '_' + _aboveExpectationConditions.ConditionLevel.ToLower();
                conditionDelim = conditionDelim.Replace(' ', '_');
                outputString += "Rule \"" + ruleName + conditionDelim + "\"" + "\n";
                outputString += "{\n";
                _aboveExpectationConditions.writeData(ref outputString);
                outputString += "}\n\n";
            }

            if (_belowExpectationConditions.Conditions.Count > 0)
            {
                conditionDelim = '_' + _belowExpectationConditions.ConditionLevel.ToLower();
                conditionDelim = conditionDelim.Replace(' ', '_');
                outputString += "Rule \"" + ruleName + conditionDelim + "\"" + "\n";
                outputString += "{\n";
                _belowExpectationConditions.writeData(ref outputString);
                outputString += "}\n\n";
            }

            // Nested rules are written after all of this rule's blocks, so a parent's blocks come
            // before its children's.
            if (_nestedConcepts.NestedConcepts.Count > 0)
            {
                for (int i = 0; i < _nestedConcepts.NestedConcepts.Count; i++)
                {
                    _nestedConcepts.NestedConcepts[i].writeData(ref outputString);
                }
            }
        }

        /// <summary>
        /// Writes straight to the writer rather than through a string: one GIFT_CONCEPT object per
        /// non-empty group of each direct nested rule, with status naming the group. Deeper nested
        /// rules are not visited, and names are written as they are, without the underscore
        /// replacement that writeData applies. The parent name comes from each nested rule's
        /// ParentRule, which addNestedConcept sets to this rule.
        /// </summary>
        public void writeGIFTObjectStatements(ref StreamWriter writer)
        {
            for (int i = 0; i < _nestedConcepts.NestedConcepts.Count; i++)
            {
                Rule nestedRule = _nestedConcepts.NestedConcepts[i];

                if (nestedRule.AtExpectationConditions.Conditions.Count > 0)
                {
                    writer.Write("Object GIFT_CONCEPT\n{\n");
                    writer.Write("\tconceptName = \"" + nestedRule.RuleName + "\"\n");
                    writer.Write("\tparent = \"" + nestedRule.ParentRule.RuleName + "\"\n");
                    writer.Write("\tstatus = \"" + "at_expectation" + "\"\n}\n\n");
                }

                if (nestedRule.AboveExpectationConditions.Conditions.Count > 0)
                {
                    writer.Write("Object GIFT_CONCEPT\n{\n");
                    writer.Write("\tconceptName = \"" + nestedRule.RuleName + "\"\n");
                    writer.Write("\tparent = \"" + nestedRule.ParentRule.RuleName + "\"\n");
                    writer.Write("\tstatus = \"" + "above_expectation" + "\"\n}\n\n");
                }

                if (nestedRule.BelowExpectationConditions.Conditions.Count > 0)
                {
                    writer.Write("Object GIFT_CONCEPT\n{\n");
                    writer.Write("\tconceptName = \"" + nestedRule.RuleName + "\"\n");
                    writer.Write("\tparent = \"" + nestedRule.ParentRule.RuleName + "\"\n");
                    writer.Write("\tstatus = \"" + "below_expectation" + "\"\n}\n\n");
                }
            }
        }

        public string generateSyntax()
        {
            string outputString = "";

            return outputString;
        }

        /// <summary>
        /// Accepts both symbol and word spellings, so "&amp;&amp;" and "and" both give AND, and "=
        /// str-compare" and "str-equal" both give STR_EQUAL_TO. Any other text, null included,
        /// falls to NONE, so unknown text returns the same code as "None".
        /// </summary>
        public static int getOperatorCodeFromString(string op)
        {
            switch (op)
            {
                case "None":
                    return (int)OPERATORS.NONE;

                case "&&":
                    return (int)OPERATORS.AND;

                case "||":
                    return (int)OPERATORS.OR;

                case "<":
                    return (int)OPERATORS.LESS_THAN;

                case ">":
                    return (int)OPERATORS.GREATER_THAN;

                case "<=":
                    return (int)OPERATORS.LESS_THAN_OR_EQUAL_TO;

                case ">=":
                    return (int)OPERATORS.GREATER_THAN_OR_EQUAL_TO;

                case "==":
                    return (int)OPERATORS.EQUAL_TO;

                case "!=":
                    return (int)OPERATORS.NOT_EQUAL_TO;

                case "and":
                    return (int)OPERATORS.AND;

                case "or":
                    return (int)OPERATORS.OR;

                case "equal_to":
                    return (int)OPERATORS.EQUAL_TO;

                case "not_equal_to":
                    return (int)OPERATORS.NOT_EQUAL_TO;

                case "less_than":
                    return (int)OPERATORS.LESS_THAN;

                case "less_than_or_equal":
                    return (int)OPERATORS.LESS_THAN_OR_EQUAL_TO;

                case "greater_than":
                    return (int)OPERATORS.GREATER_THAN;
                    
                case "greater_than_or_equal":
                    return (int)OPERATORS.GREATER_THAN_OR_EQUAL_TO;

                case "= str-compare":
                    return (int)OPERATORS.STR_EQUAL_TO;

                case "!= str-compare":
                    return (int)OPERATORS.STR_NOT_EQUAL_TO;

                case "str-equal":
                    return (int)OPERATORS.STR_EQUAL_TO;

                case "str-notequal":
                    return (int)OPERATORS.STR_NOT_EQUAL_TO;

                default:
                    return (int)OPERATORS.NONE;
            }
        }

        /// <summary>
        /// Returns the symbol form. For -1..9 the result maps back to the same code through
        /// getOperatorCodeFromString. Codes of 10 or more give null, and codes below -1 give
        /// "error".
        /// </summary>
        public static string getOperatorStringFromCode(int code)
        {
            // Checked before the switch, so codes at or past NUM_OPERATORS return null rather than
            // "error".
            if (code >= (int)OPERATORS.NUM_OPERATORS)
            {
                return null;
            }

            switch (code)
            {
                case (int)OPERATORS.NONE:
                    return "None";

                case (int)OPERATORS.AND:
                    return "&&";

                case (int)OPERATORS.OR:
                    return "||";

                case (int)OPERATORS.LESS_THAN:
                    return "<";

                case (int)OPERATORS.GREATER_THAN:
                    return ">";

                case (int)OPERATORS.LESS_THAN_OR_EQUAL_TO:
                    return "<=";

                case (int)OPERATORS.GREATER_THAN_OR_EQUAL_TO:
                    return ">=";

                case (int)OPERATORS.EQUAL_TO:
                    return "==";

                case (int)OPERATORS.NOT_EQUAL_TO:
                    return "!=";

                // String-comparison codes come back in their word form, which
                // getOperatorCodeFromString also reads; the "= str-compare" spelling is never
                // produced here.
                case (int)OPERATORS.STR_EQUAL_TO:
                    return "str-equal";

                case (int)OPERATORS.STR_NOT_EQUAL_TO:
                    return "str-notequal";

                default:
                    return "error";
            }
        }

        #endregion
        #region INotifyPropertyChangedSupport

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region Event Listeners

        /// <summary>
        /// Only removals are handled: each removed Condition is taken out of its group, which keeps
        /// the groups in step with the flat list. Additions need no handling because addCondition
        /// already adds each condition to both.
        /// </summary>
        public void Rule_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var coll = e.OldItems;
                foreach (Condition condition in coll)
                {
                    removeCondition(condition);
                }
            }
        }

        #endregion
        #endregion
    }
}
