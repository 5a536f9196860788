/*
 * Extends Tactic with an audio string that is stored at construction and can later be replaced
 * through Audio, which raises a property-change notification through the base class.
 */
using System.Collections.Generic;

namespace SimileWorkbench
{
    /// <summary>
    /// AudioTactic represents a tactic that involves audio files
    /// </summary>
    public class AudioTactic : Tactic
    {
        private string _audio;

        public AudioTactic(string tacticName, string tacticType, string audio, RuleTactics parent)
            : base(tacticName, tacticType, parent)
        {
            this._audio = audio;
        }
        public string Audio
        {
            get
            {
                return this._audio;
            }
            set
            {
                this._audio = value;
                // Raised after the field is assigned, so listeners read the new value; the
                // constructor writes the field directly and raises nothing.
                base.OnPropertyChanged("Audio");
            }
        }

        /// <summary>
        /// Hides the base static member with `new` but returns Tactic.TacticTypesList, so both
        /// types expose the same list.
        /// </summary>
        public new static List<string> TacticTypesList
        {
            get
            {
                return Tactic.TacticTypesList;
            }
        }
    }
}
