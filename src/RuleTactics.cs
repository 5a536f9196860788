/*
 * Keeps a rule's tactics in three lists: a combined list and one list each for message and audio
 * tactics. The add methods put each new tactic into the combined list and its kind's list, then
 * raise a visibility change. Removals, replacements and clears made straight to a kind list reach
 * the combined list through Tactics_CollectionChanged, which both kind lists are subscribed to.
 * The combined list has no handler, so changes made to it do not reach the kind lists. The two
 * visibility properties read only the kind lists' counts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows;

namespace SimileWorkbench 
{
    public class RuleTactics : INotifyPropertyChanged
    {
        private string _displayName = "Tactics";
        private readonly Rule _parent;

        /// <summary>
        /// Holds every tactic of both kinds; tactics brought in by a replace go to its end.
        /// </summary>
        private ObservableCollection<Tactic> _tacticsCollection;
        private ObservableCollection<Tactic> _messageTacticsCollection;
        private ObservableCollection<Tactic> _audioTacticsCollection;

        public RuleTactics(Rule parent)
        {
            _parent = parent;
            _tacticsCollection = new ObservableCollection<Tactic>();
            _messageTacticsCollection = new ObservableCollection<Tactic>();
            _audioTacticsCollection = new ObservableCollection<Tactic>();

            // event listeners for collection changes
            _messageTacticsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(Tactics_CollectionChanged);
            _audioTacticsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(Tactics_CollectionChanged);
        }


        #region Properties

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public ObservableCollection<Tactic> TacticsCollection
        {
            get { return _tacticsCollection; }
        }

        public ObservableCollection<Tactic> MessageTacticsCollection
        {
            get { return _messageTacticsCollection; }
        }

        public ObservableCollection<Tactic> AudioTacticsCollection
        {
            get { return _audioTacticsCollection; }
        }

        public Rule Parent
        {
            get { return _parent; }
        }

        #endregion

        #region Methods

        public void addMessageTactic(string tacticName, string tacticType, string message)
        {
            MessageTactic tac = new MessageTactic(tacticName, tacticType, message, this);
            // The combined list is filled first; the kind list's Add then reaches
            // Tactics_CollectionChanged, which ignores adds, so the tactic is not inserted twice.
            _tacticsCollection.Add(tac);
            _messageTacticsCollection.Add(tac);
            // Raised on every add, though the value only changes when the first message tactic
            // arrives.
            OnPropertyChanged("MessageTacticsVisible");
        }

        public void addMessageTactic(string tacticName, string tacticType, string message, string dkfKeyName, string dkfStrategyHandler)
        {
            MessageTactic tac = new MessageTactic(tacticName, tacticType, message, this);
            // Same as the overload above, but the two DKF fields are set before the tactic enters
            // either list.
            tac.DKFKeyName = dkfKeyName;
            tac.DKFStrategyHandler = dkfStrategyHandler;
            _tacticsCollection.Add(tac);
            _messageTacticsCollection.Add(tac);
            OnPropertyChanged("MessageTacticsVisible");
        }



        public void addAudioTactic(string tacticName, string tacticType, string audio)
        {
            AudioTactic tac = new AudioTactic(tacticName, tacticType, audio, this);
            _tacticsCollection.Add(tac);
            _audioTacticsCollection.Add(tac);
            OnPropertyChanged("AudioTacticsVisible");
        }

        public void addAudioTactic(string tacticName, string tacticType, string audio, string dkfKeyName, string dkfStrategyHandler)
        {
            AudioTactic tac = new AudioTactic(tacticName, tacticType, audio, this);
            tac.DKFKeyName = dkfKeyName;
            tac.DKFStrategyHandler = dkfStrategyHandler;
            _tacticsCollection.Add(tac);
            _audioTacticsCollection.Add(tac);
            OnPropertyChanged("AudioTacticsVisible");
        }
       

        /// <summary>
        /// Removes only from the combined list and leaves the kind lists as they are. A visibility
        /// change is raised just when the tactic's kind list is empty at that moment, as after the
        /// handler reacts to the last item leaving a kind list. A tactic not found in the combined
        /// list raises nothing.
        /// </summary>
        public void removeTactic(Tactic tactic)
        {
            bool removed = _tacticsCollection.Remove(tactic);
            if (removed)
            {
                if (tactic is MessageTactic )
                {
                    if (_messageTacticsCollection.Count == 0)
                    {
                        OnPropertyChanged("MessageTacticsVisible");
                    }
                }
                else if (tactic is AudioTactic)
                {
                    if (_audioTacticsCollection.Count == 0)
                    {
                        OnPropertyChanged("AudioTacticsVisible");
                    }
                }
            }
        }

        /// <summary>
        /// Visible when at least one message tactic is held, Collapsed when there are none.
        /// </summary>
        public Visibility MessageTacticsVisible
        {
            get
            {
                if (_messageTacticsCollection.Count > 0)
                {
                    return Visibility.Visible;
                }
                else 
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility AudioTacticsVisible
        {
            get
            {
                if (_audioTacticsCollection.Count > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }


        // handles remove, replace and reset events
        public void Tactics_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adds and moves are ignored, as the add methods fill TacticsCollection themselves;
            // removals, replacements and clears are mirrored into it.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                // For a Remove the kind list has already dropped these items, so removeTactic sees
                // that list's count as it now stands.
                System.Collections.IList list = e.OldItems;
                foreach (Tactic t in list)
                {
                    removeTactic(t);
                }
                // A Remove event carries no new items; a Replace appends its new items to the end
                // of the combined list, not at the replaced position.
                if (e.NewItems != null)
                {
                    foreach (Tactic t in e.NewItems)
                    {
                        _tacticsCollection.Add(t);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A cleared list gives no old items, so every tactic left in neither list goes.
                for (int i = _tacticsCollection.Count - 1; i >= 0; i--)
                {
                    // Walks backwards so RemoveAt does not shift items still to be checked.
                    // Example: with A, B, C where only B is still in a kind list, index 2 drops C,
                    // index 1 keeps B, index 0 drops A.
                    if (!_messageTacticsCollection.Contains(_tacticsCollection[i]) && !_audioTacticsCollection.Contains(_tacticsCollection[i]))
                    {
                        _tacticsCollection.RemoveAt(i);
                    }
                }
                // The sender is not checked, so both visibilities are raised.
                OnPropertyChanged("MessageTacticsVisible");
                OnPropertyChanged("AudioTacticsVisible");
            }
        }

        #endregion



        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
