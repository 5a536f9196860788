/*
 * Base for tactics attached to a rule. It holds the name, type, two DKF strings and the owning
 * RuleTactics, and it raises PropertyChanged from the setters of the name, type and DKF
 * properties. It writes itself as a one-line Tactic ( ... ) record. The fixed list of tactic type
 * names is static and shared by all tactics.
 */
using System;
using System.Windows;
using System.IO;
using System.Collections.Generic;

namespace SimileWorkbench
{
    public abstract class Tactic : System.ComponentModel.INotifyPropertyChanged
    {
        private string _tacticName;
        private string _tacticType;
        private string _tacticDKFKeyName;
        private string _tacticDKFStrategyHandler;
        /// <summary>
        /// Filled once with three entries in a fixed order; the list object is handed out as it is,
        /// so a caller that adds to it changes it for every tactic.
        /// </summary>
        private static List<string> _tacticTypesList;
        private string _parentRuleName;
        private readonly RuleTactics _parent;

        static Tactic()
        {
            _tacticTypesList = new List<string>();
            _tacticTypesList.Add("Hint");
            _tacticTypesList.Add("Prompt");
            _tacticTypesList.Add("Feedback");
        }

        public Tactic(string tacticName, string tacticType, RuleTactics parent)
        {
            _tacticName = tacticName;
            _tacticType = tacticType;
            _parent = parent;
        }


        #region Properties
        public RuleTactics Parent
        {
            get { return _parent; }
        }

        public string TacticName
        {
            get { return _tacticName; }
            set { _tacticName = value; OnPropertyChanged("TacticName"); }
        }

        public string TacticType 
        { 
            get { return _tacticType; } 
            set { _tacticType = value;  OnPropertyChanged("TacticType"); }
        }

        public string DKFKeyName
        {
            get { return _tacticDKFKeyName; }
            set { _tacticDKFKeyName = value; OnPropertyChanged("DKFKeyName"); }
        }

        public string DKFStrategyHandler
        {
            get { return _tacticDKFStrategyHandler; }
            set { _tacticDKFStrategyHandler = value; OnPropertyChanged("DKFStrategyHandler"); }
        }

        public static List<string> TacticTypesList
        {
            get { return _tacticTypesList; }
        }
        
        /// <summary>
        /// Only stored; writeData takes the rule name as an argument instead of reading this.
        /// </summary>
        public string ParentRuleName
        {
            get { return _parentRuleName; }
            set { _parentRuleName = value; }
        }

        #endregion

        #region Methods

        public void writeData(ref StreamWriter writer, string ruleName)
        {
            string outputString = "";
            writeData(ref outputString, ruleName);
            writer.Write(outputString);
        }

        /// <summary>
        /// Builds the whole record before appending it to outputString. Only message and audio
        /// tactics get a text field. Null DKF strings concatenate as empty, and only the rule name
        /// has its spaces turned into underscores. Example: name Greet, type Hint, message Hi and
        /// rule "rule one" give Tactic ( KeyName = "Greet" Message = "Hi" Type = Hint Parent =
        /// "rule_one" DKFStrategyHandler = "" DKFKeyName = "" ) and a newline.
        /// </summary>
        public void writeData(ref string outputString, string ruleName)
        {
            string output = "Tactic ( KeyName = \"";
            output += this.TacticName + "\" ";
            
            if ( this is MessageTactic )
            {
                output += "Message = \"" + (this as MessageTactic).Message + "\" ";
            }
            else if (this is AudioTactic)
            {
                output += "Audio = \"" + (this as AudioTactic).Audio + "\" ";
            }

            output += "Type = " + this.TacticType + " Parent = \"" + ruleName.Replace(' ', '_') + "\" DKFStrategyHandler = \"" + _tacticDKFStrategyHandler + "\" DKFKeyName = \"" + _tacticDKFKeyName + "\" )\n";

            outputString += output;
        }

        #endregion


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
