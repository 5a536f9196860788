using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace SimileWorkbench
{
    public class RuleCondition
    {
        private string _conditionLevel;
        private string _defaultState;
        private string _transitionState;
        private ObservableCollection<Condition> _conditions;
        private ObservableCollection<string> _commands;
        private readonly Rule _parent;
        /// <summary>
        /// Shared by all instances. writeData lowercases the chosen level and turns spaces into
        /// underscores, so "Above Expectation" is written as "above_expectation".
        /// </summary>
        private static List<string> _conditionExpectationLevels;
        

        static RuleCondition()
        {
            _conditionExpectationLevels = new List<string>();
            _conditionExpectationLevels.Add( "At Expectation" );
            _conditionExpectationLevels.Add( "Above Expectation" );
            _conditionExpectationLevels.Add( "Below Expectation" );
        }

        public RuleCondition(string conditionLevel, Rule parent)
        {
            this._conditionLevel = conditionLevel;
            this._conditions = new ObservableCollection<Condition>();
            this._commands = new ObservableCollection<string>();
            this._parent = parent;
        }

        /// <summary>
        /// This property represents the 'level' of this set of conditions - check if the guy is above or below expectation, etc...
        /// </summary>
        public string ConditionLevel
        {
            get
            {
                return this._conditionLevel;
            }
            set
            {
                this._conditionLevel = value;
            }
        }

        /// <summary>
        /// This property returns the conditions that must be true to run the commands
        /// </summary>
        public ObservableCollection<Condition> Conditions
        {
            get
            {
                return this._conditions;
            }
        }

        /// <summary>
        /// This property returns the commands to run if the conditions are true
        /// </summary>
        public ObservableCollection<string> Commands
        {
            get
            {
                return this._commands;
            }
        }

        /// <summary>
        /// This property returns the name of the state to transition to if this set of rule conditions is selected
        /// </summary>
        public string TransitionState
        {
            get
            {
                return this._transitionState;
            }
            set
            {
                this._transitionState = value;
            }
        }
        /// <summary>
        /// This property returns the default state the this set of conditions should return the user to
        /// after the rule has been completed
        /// </summary>
        public string DefaultState
        {
            get
            {
                return this._defaultState;
            }
            set
            {
                this._defaultState = value;
            }
        }

        /// <summary>
        /// This property returns the rule this set of conditions belongs to
        /// </summary>
        public Rule Parent
        {
            get
            {
                return this._parent;
            }
        }

        /// <summary>
        /// This property returns a list of strings containing all of the accepted "expectation levels" you can have in a set of conditions
        /// </summary>
        public static List<string> ConditionExpectationLevels
        {
            get
            {
                return RuleCondition._conditionExpectationLevels;
            }
        }

        public void writeData( ref System.IO.StreamWriter writer )
        {
            string output = "";

            this.writeData( ref output );

            writer.Write( output );
        }
        /// <summary>
        /// Writes a Concept header line, then "if( " with the conditions, then a braced block of
        /// commands. A last condition whose condition operator is -1 closes the if clause; with no
        /// conditions, or with a last one that joins to a next, it is closed here.
        /// </summary>
        public void writeData( ref string outputString )
        {
            string conceptName = this._parent.RuleName;
            // Rule names and levels go into quoted keys, so spaces are replaced with underscores.
            // A null rule name or level throws here.
            conceptName = conceptName.Replace( ' ', '_' );

            string transitionState = this._conditionLevel;
            transitionState = transitionState.Replace( ' ', '_' );
            transitionState = transitionState.ToLower();

            // The default state is written as it is, without the replacements applied to the name
            // and level.
            outputString += "\tConcept( KeyName = \"" + conceptName + "\" Transition = \"" + transitionState + "\" Default = \"" + this._defaultState + "\" )\n\n";

            outputString += "\tif( ";
            int i;
            for ( i = 0;
                i < this._conditions.Count;
                i++ )
            { 
                this._conditions[ i ].writeData( ref outputString );
            }
            if ( i == 0 || this._conditions[ i - 1 ].ConditionOperator != (int)OPERATORS.NONE )
            {
                outputString += ")\n";
            }
            outputString += "\t{\n";

            int j;
            for ( j = 0;
                  j < this._commands.Count;
                  j++ )
            {
                outputString += "\t\t" + this._commands[ j ] + '\n';
            }

            outputString += "\t}\n";
        }
    }
}
