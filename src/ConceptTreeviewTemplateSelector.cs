/*
 * Chooses the WPF data template for each node of the concept tree by testing the item's runtime
 * type in a fixed order and returning whatever template was assigned to the matching property.
 * Because the checks run in sequence, an item that matches more than one type gets the template of
 * the earliest check.
 */
using System.Windows.Controls;
using System.Windows;

namespace SimileWorkbench
{
    public class ConceptTreeviewTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SuperConceptTemplate { get; set; }
        public DataTemplate NestedConceptTemplate { get; set; }
        public DataTemplate TacticsTemplate { get; set; }
        public DataTemplate ConditionsTemplate { get; set; }
        public DataTemplate ConditionsContainerTemplate { get; set; }
        public DataTemplate ConditionLevelTemplate { get; set; }
        public DataTemplate NestedContainerTemplate { get; set; }
        public DataTemplate AudioTacticTemplate { get; set; }
        public DataTemplate MessageTacticTemplate { get; set; }

        /// <summary>
        /// Any item that matches no check, including null (for which every `is` test is false),
        /// falls through to SuperConceptTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // If it's a rule, then check whether it is root or a nested rule 
            if (item is Rule)
            {
                Rule rule = (Rule)item;
                // A Rule flagged as nested gets the nested template; every other Rule is treated
                // as a root concept.
                if (rule.IsNestedConcept)
                {
                    return NestedConceptTemplate;
                }
                return SuperConceptTemplate;
            }

            if (item is RuleTactics)
            {
                return TacticsTemplate;
            }
            if (item is ConditionsContainer)
            {
                return ConditionsContainerTemplate;
            }
            if (item is RuleCondition)
            {
                return ConditionLevelTemplate;
            }
            if (item is NestedConceptContainer)
            {
                return NestedContainerTemplate;
            }
            if (item is AudioTactic)
            {
                return AudioTacticTemplate;
            }
            if (item is MessageTactic)
            {
                return MessageTacticTemplate;
            }
            // Condition is tested last, so an item that is also a RuleCondition or a tactic type
            // has already been given that type's template.
            if (item is Condition)
            {
                return ConditionsTemplate;
            }
            return SuperConceptTemplate;
        }
    }
}
