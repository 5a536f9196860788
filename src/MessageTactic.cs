/*
 * A tactic that carries a message text, which Tactic.writeData writes out as a Message field;
 * changing the text raises a Message property change.
 */
using System.Windows;
using System.Collections.Generic;

namespace SimileWorkbench
{
    public class MessageTactic : Tactic 
    {
        private string _message;

        public MessageTactic(string tacticName, string tacticType, string message, RuleTactics parent) : base(tacticName, tacticType, parent)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// Hides the base property but returns the same shared list object.
        /// </summary>
        public new static List<string> TacticTypesList
        {
            get { return SimileWorkbench.Tactic.TacticTypesList; }
        }
    }
}
