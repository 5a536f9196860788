/*
 * Tests the script text written by conditions, concept levels, tactics, transitions and members,
 * and the lookups between operator strings and codes. It also checks property-change notification
 * and how the typed tactic lists keep the combined list in step. Every writer appends to a string
 * passed by reference, so calls made in sequence build up one output.
 */
using System.Linq;
using SimileWorkbench;
using Xunit;

namespace SimileWorkbench.Tests
{
    public class ConditionTests
    {
        [Fact]
        public void ConditionJoinsToTheNextAndTheLastClosesTheClause()
        {
            string output = "";
            // An operator code of 0 ends the first condition with "&&" to join it to the next. A
            // code of -1 ends the second with " )", closing the clause. Argument code 3 is written
            // as ">" and 6 as "==".
            new Condition(3, 0, "speed", "5", null).writeData(ref output);
            new Condition(6, -1, "state", "idle", null).writeData(ref output);
            Assert.Equal("speed > 5 && state == idle )\n", output);
        }

        [Fact]
        public void DisplayStringFollowsArgumentChanges()
        {
            // DisplayString carries no join or newline and is rebuilt from the current values, so
            // after both edits it reads "speed >= 10".
            Condition condition = new Condition(2, -1, "speed", "5", null);
            condition.RightHandArgument = "10";
            condition.ArgumentOperatorAsString = ">=";
            Assert.Equal("speed >= 10", condition.DisplayString);
        }
    }

    public class ConceptBlockTests
    {
        [Fact]
        public void IfClauseIsClosedOnceWhateverTheLastConditionJoins()
        {
            // The level reads only its concept's name; a Rule is built only with WPF loaded.
            Rule concept = (Rule)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Rule));
            // The constructor never runs, so RuleName is the only state the level can read from
            // this concept.
            concept.RuleName = "Fire Team";
            RuleCondition level = new RuleCondition("At Expectation", concept);
            level.Conditions.Add(new Condition(3, 0, "speed", "5", level));
            string output = "";
            level.writeData(ref output);
            // KeyName replaces the concept's space with an underscore, and Transition is the level
            // name lower-cased with an underscore. The trailing "&&" left by operator code 0 stays
            // inside the clause, yet only one " )" closes it.
            Assert.Equal("\tConcept( KeyName = \"Fire_Team\" Transition = \"at_expectation\" Default = \"\" )\n\n\tif( speed > 5 && )\n\t{\n\t}\n", output);

            // Changing the operator on the stored condition is enough: the next write picks it up
            // and the clause still closes exactly once.
            level.Conditions[0].ConditionOperator = -1;
            output = "";
            level.writeData(ref output);
            Assert.EndsWith("\tif( speed > 5 )\n\t{\n\t}\n", output);
        }
    }

    public class ConceptNodeTests
    {
        [Fact]
        public void ExpandingANodeNotifiesUnderTheBoundName()
        {
            RuleViewModel node = new RuleViewModel(null);
            string changed = null;
            node.PropertyChanged += (sender, e) => changed = e.PropertyName;
            // The event names the property exactly as it is spelled, lower-case first letter
            // included.
            node.isExpanded = true;
            Assert.Equal("isExpanded", changed);
        }
    }

    public class OperatorCodeTests
    {
        [Fact]
        public void SymbolAndWordFormsShareOneCode()
        {
            // Symbol and word forms map to one code, e.g. ">=" and "greater_than_or_equal" both
            // give 5.
            Assert.Equal(0, Rule.getOperatorCodeFromString("&&"));
            Assert.Equal(0, Rule.getOperatorCodeFromString("and"));
            Assert.Equal(5, Rule.getOperatorCodeFromString(">="));
            Assert.Equal(5, Rule.getOperatorCodeFromString("greater_than_or_equal"));
            Assert.Equal(8, Rule.getOperatorCodeFromString("= str-compare"));
            Assert.Equal(8, Rule.getOperatorCodeFromString("str-equal"));
            Assert.Equal(9, Rule.getOperatorCodeFromString("str-notequal"));
        }

        [Fact]
        public void UnknownStringsAndOutOfRangeCodesGiveNoOperator()
        {
            // An unrecognised string gives -1, and -1 maps back to "None", while code 10 has no
            // string and gives null.
            Assert.Equal(-1, Rule.getOperatorCodeFromString("=>"));
            Assert.Equal("None", Rule.getOperatorStringFromCode(-1));
            Assert.Null(Rule.getOperatorStringFromCode(10));
        }
    }

    public class TacticAndTransitionTests
    {
        [Fact]
        public void MessageTacticLineCarriesMessageTypeParentAndDKFFields()
        {
            MessageTactic tactic = new MessageTactic("lookUp", "Hint", "Look up", null);
            tactic.DKFStrategyHandler = "handler";
            tactic.DKFKeyName = "key";
            string output = "";
            // The second argument is written as Parent, and Type is the only field left unquoted.
            tactic.writeData(ref output, "Patrol");
            Assert.Equal("Tactic ( KeyName = \"lookUp\" Message = \"Look up\" Type = Hint Parent = \"Patrol\" DKFStrategyHandler = \"handler\" DKFKeyName = \"key\" )\n", output);
        }

        [Fact]
        public void AudioTacticLineCarriesAudio()
        {
            AudioTactic tactic = new AudioTactic("alarm", "Feedback", "siren", null);
            string output = "";
            tactic.writeData(ref output, "Patrol");
            // DKF fields that were never set are still written, as empty quoted strings.
            Assert.Equal("Tactic ( KeyName = \"alarm\" Audio = \"siren\" Type = Feedback Parent = \"Patrol\" DKFStrategyHandler = \"\" DKFKeyName = \"\" )\n", output);
        }

        [Fact]
        public void TransitionLineNamesItsTacticAndItsConceptAsTheRuleIsNamed()
        {
            StateTransition transition = new StateTransition("idle", "alert", new MessageTactic("lookUp", "Hint", "Look up", null));
            string output = "";
            // The concept name's space becomes an underscore in Parent, and TransTac takes the
            // tactic's key name.
            transition.writeData(ref output, "Fire Team");
            Assert.Equal("StateTransition( Parent = \"Fire_Team\" FromState = \"idle\" ToState = \"alert\" TransTac = \"lookUp\" )\n", output);
        }
    }

    public class TacticListTests
    {
        [Fact]
        public void ClearingOrReplacingATypedListKeepsTheWholeListInStep()
        {
            RuleTactics tactics = new RuleTactics(null);
            tactics.addMessageTactic("hint1", "Hint", "Slow down");
            tactics.addMessageTactic("hint2", "Hint", "Speed up");
            tactics.addAudioTactic("alarm", "Feedback", "siren");
            MessageTactic replacement = new MessageTactic("hint3", "Hint", "Stop", tactics);
            // Replacing index 0 of the typed list drops hint1 from the combined list and adds
            // hint3 at its end, not in hint1's old place.
            tactics.MessageTacticsCollection[0] = replacement;
            Assert.Equal(new[] { "hint2", "alarm", "hint3" }, tactics.TacticsCollection.Select(tactic => tactic.TacticName));

            // Clearing the typed message list removes every message tactic from the combined list,
            // leaving only the audio tactic.
            tactics.MessageTacticsCollection.Clear();
            Assert.Equal(new[] { "alarm" }, tactics.TacticsCollection.Select(tactic => tactic.TacticName));
        }
    }

    public class MemberTests
    {
        [Fact]
        public void MemberNamesAndTypesHaveSpacesReplaced()
        {
            string output = "";
            // Spaces become underscores in both the member's type and its name, and each member
            // line starts with a tab.
            new ClassObjectMember("Unit Type", "max speed", null).writeData(ref output);
            new EnumMember("Dark red", null).writeData(ref output);
            Assert.Equal("\tUnit_Type max_speed\n\tDark_red\n", output);
        }
    }
}
