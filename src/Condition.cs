using System.Collections.Generic;
using System.ComponentModel;


namespace SimileWorkbench
{
    /// <summary>
    /// This class represents a condition to test (such as forceXCoord > 5)
    /// </summary>
    public class Condition : INotifyPropertyChanged
    {
        private int _argumentOperator;
        private int _conditionOperator;
        private string _leftHandArgument;
        private string _rightHandArgument;
        private string _displayString;
        private readonly RuleCondition _parent;
        public static List<string> _operatorDisplayStrings = new List<string>();
        public static List<string> _conditionalOperatorDisplayStrings = new List<string>();

        /// <summary>
        /// Fills the shared operator lists once per type. Codes 0 to 9 are argument operators and
        /// codes -1 to 1 are condition operators, each mapped to text by
        /// Rule.getOperatorStringFromCode.
        /// </summary>
        static Condition()
        {
            if ( _operatorDisplayStrings.Count == 0 )
            {
                for ( int i = 0; i < (int)OPERATORS.NUM_OPERATORS; i++ )
                {
                    _operatorDisplayStrings.Add( Rule.getOperatorStringFromCode( i ) );
                }
            }

            if ( _conditionalOperatorDisplayStrings.Count == 0 )
            {
                for ( int i = (int)OPERATORS.NONE; i <= (int)OPERATORS.OR; i++ )
                {
                    _conditionalOperatorDisplayStrings.Add( Rule.getOperatorStringFromCode( i ) );
                }
            }
        }

        // Properties
        public Condition( int argOp, int conditionOp, string leftHandArg, string rightHandArg, RuleCondition parent )
        {
            this._argumentOperator = argOp;
            this._conditionOperator = conditionOp;
            this._leftHandArgument = leftHandArg;
            this._rightHandArgument = rightHandArg;
            // Builds the display text directly instead of through updateDisplayString, so no
            // change event is raised while the object is being constructed.
            this._displayString = this._leftHandArgument + ' ' + Rule.getOperatorStringFromCode( this._argumentOperator ) + ' ' + this._rightHandArgument;
            this._parent = parent;
        }

        /// <summary>
        /// This property represents what operater to apply to the right and left hand arguments in this condition
        /// </summary>
        public int ArgumentOperator
        {
            get
            {
                return this._argumentOperator;
            }
            set
            {
                this._argumentOperator = value;

                this.updateDisplayString();
                this.OnPropertyChanged( "ArgumentOperator" );
            }
        }

        /// <summary>
        /// This property represents what operater to apply to the right and left hand arguments in this condition, converted to a human-readable string
        /// </summary>
        public string ArgumentOperatorAsString
        {
            get
            {
                return Rule.getOperatorStringFromCode( this._argumentOperator );
            }
            set
            {
                // Text that Rule.getOperatorCodeFromString cannot map still sets whatever code it
                // returns. The event name raised is "ArgumentOperator", so bindings on the string
                // property rely on that name.
                this._argumentOperator = Rule.getOperatorCodeFromString( value );

                this.updateDisplayString();
                this.OnPropertyChanged( "ArgumentOperator" );
            }
        }

        /// <summary>
        /// This property represents what operator to apply to this condition and the condition after this one
        /// </summary>
        public int ConditionOperator
        {
            get
            {
                return this._conditionOperator;
            }
            set
            {
                this._conditionOperator = value;
                
                this.OnPropertyChanged( "ConditionOperator" );
            }
        }

        /// <summary>
        /// This property represents what operator to apply to this condition and the condition after this
        /// one, represented as human-readable string
        /// </summary>
        public string ConditionOperatorAsString
        {
            get
            {
                return Rule.getOperatorStringFromCode( this._conditionOperator );
            }
            set
            {
                // The event name raised is "ConditionOperator", not the name of this string
                // property.
                this._conditionOperator = Rule.getOperatorCodeFromString( value );

                this.OnPropertyChanged( "ConditionOperator" );
            }
        }

        /// <summary>
        /// This property represents the left hand argument in this condition
        /// </summary>
        public string LeftHandArgument
        {
            get
            {
                return this._leftHandArgument;
            }
            set
            {
                this._leftHandArgument = value;

                this.updateDisplayString();

                this.OnPropertyChanged( "LeftHandArgument" );
            }
        }

        /// <summary>
        /// This property represents the right hand argument in this condition
        /// </summary>
        public string RightHandArgument
        {
            get
            {
                return this._rightHandArgument;
            }
            set
            {
                this._rightHandArgument = value;

                this.updateDisplayString();

                this.OnPropertyChanged( "RightHandArgument" );
            }
        }

        /// <summary>
        /// This proerty returns a displayable string representing the condition
        /// </summary>
        public string DisplayString
        {
            get
            {
                return this._displayString;
            }
            set
            {
                this._displayString = value;
                this.OnPropertyChanged( "DisplayString" );
            }
        }

        /// <summary>
        /// This property returns the level that these conditions should apply to
        /// </summary>
        public string ConditionLevel
        {
            get
            {
                // Reads through to the parent, so the value changes whenever the parent's level
                // changes and throws when the parent is null.
                return this._parent.ConditionLevel;
            }
        }

        /// <summary>
        /// This property returns the parent of this condition object
        /// </summary>
        public RuleCondition Parent
        {
            get
            {
                return this._parent;
            }
        }

        /// <summary>
        /// This property returns a list of all accepted statements for the argument operator
        /// </summary>
        public static List<string> OperatorDisplayStrings
        {
            get
            {
                return Condition._operatorDisplayStrings;
            }
        }

        /// <summary>
        /// This property returns a list of all accepted statements for the condition operator
        /// </summary>
        public static List<string> ConditionalOperatorDisplayStrings
        {
            get
            {
                return Condition._conditionalOperatorDisplayStrings;
            }
        }
        // End Properties


        // Functions
        public void writeData( ref System.IO.StreamWriter writer )
        {
            string output = "";

            this.writeData( ref output );

            writer.Write( output );
        }
        /// <summary>
        /// Appends "left op right ". A condition operator of -1 marks the last condition and closes
        /// the if clause with ")\n"; any other code joins this condition to the next one. For
        /// example "x &gt; 5 " followed by "and".
        /// </summary>
        public void writeData( ref string outputString )
        {
            outputString += this._leftHandArgument + ' ';
            outputString += this.ArgumentOperatorAsString + ' ';
            outputString += this._rightHandArgument + ' ';

            if ( this._conditionOperator != (int)OPERATORS.NONE )
            {
                outputString += this.ConditionOperatorAsString + ' ';
            }
            else
            {
                outputString += ")\n";
            }
        }

        /// <summary>
        /// This function updates the display string that represents the condition in human-readable format
        /// </summary>
        private void updateDisplayString()
        {
            // Goes through the DisplayString setter so the display text and its change event stay
            // in step with the argument edits.
            this.DisplayString = this._leftHandArgument + ' ' + Rule.getOperatorStringFromCode( this._argumentOperator ) + ' ' + this._rightHandArgument;
        }

        public void updateProperties()
        {
            this.OnPropertyChanged( "DisplayString" );
        }

        /// <summary>
        /// This property allows subscribers to this object to know when the properties have changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This function calls all subscribers when a property has been changed
        /// </summary>
        public void OnPropertyChanged( string propertyName )
        {
            if ( this.PropertyChanged != null )
            {
                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
        // End Functions
    }
}
