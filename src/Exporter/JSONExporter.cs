using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimileWorkbench.Exporter
{
    public partial class JSONExporter
    {
        /// <summary>
        /// Builds the JSON text by joining strings, with no serializer involved. Every comma and
        /// brace below is placed by hand, so changes must keep the separators balanced.
        /// </summary>
        public void export(string filename, ref SimileClasses simileClasses, ref SimileEnums simileEnums, ref System.Collections.ObjectModel.ObservableCollection<Rule> Rules)
        {
            //initilize the json text file
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(filename);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Simile Score_Concepts file not found, using default: JSONImportFileDefault.txt");
                return;
            }
            writer.WriteLine(ModelFileStringConstsJSON.ClassStart);
            //if classes are written out do json formating
            SimileClasses importedClasses = new SimileClasses();
            // WriteOutObjectClasses is not declared in this part of the partial class. When it is
            // false, only the start and end markers of the class section are written.
            if (WriteOutObjectClasses)
            {
                for (int i = 0; i < simileClasses.ClassObjects.Count; i++)
                {
                    ClassObject tmpObj = simileClasses.ClassObjects[i];
                    // The class named GIFTClass is never exported.
                    if (tmpObj.ClassName != "GIFTClass")
                    {
                        writer.WriteLine(ModelFileStringConstsJSON.ClassObject + tmpObj.ClassName + "\",");
                        // A class with no members gets only its name line. Its member object is
                        // never opened, so there is no closing brace to match.
                        if (tmpObj.ClassMembers.Count > 0)
                        {
                            writer.WriteLine(" \\\"" + tmpObj.ClassName + '\"' + ": {");
                            int j;
                            for (j = 0; j < tmpObj.ClassMembers.Count; j++)
                            {
                                ClassObjectMember tmpMem = tmpObj.ClassMembers[j];
                                // These properties go into a local SimileClasses object that is
                                // never read afterwards.
                                importedClasses.addProperty(tmpMem.MemberType, tmpMem.MemberName);
                                // Every member except the last ends with a comma. The last member
                                // closes the object with "}". With three members, indexes 0 and 1
                                // get commas and index 2 gets the brace.
                                if (j < tmpObj.ClassMembers.Count - 1)
                                {
                                    writer.WriteLine(ModelFileStringConstsJSON.ClassMember + tmpMem.MemberName
                                        + "\": \"" + tmpMem.MemberType + "\",");
                                }
                                else if (j == tmpObj.ClassMembers.Count - 1)
                                {
                                    writer.WriteLine(ModelFileStringConstsJSON.ClassMember + tmpMem.MemberName + "\": \"" + tmpMem.MemberType + "\"}");
                                }
                            }
                        }
                    }
                }
            }
            writer.WriteLine(ModelFileStringConstsJSON.ClassEnd);
            writer.WriteLine("");            

            //reset inputs back to terms JSON understands
            var strings = ClassObjectMember.MemberTypeDisplayStrings.ToArray();
            // Rebuilds the shared list of member type display strings, which has 15 slots. Slots
            // are filled by the integer value of each FieldTypeMappings key, and slots 10 to 14
            // keep their current strings.
            var newStrings = new string[15];
            var reversedLookup = new System.Collections.Generic.Dictionary<string, ClassObjectMember.MemberTypes>();
            // This assumes every key in FieldTypeMappings has an integer value from 0 to 14 and
            // that the mapped strings are unique. A duplicate string makes Dictionary.Add throw.
            foreach (var e in ClassObjectMember.FieldTypeMappings)
            {
                newStrings[(int)e.Key] = e.Value;
                reversedLookup.Add(e.Value, e.Key);
            }
            // Copies slots 10 to 14 from the current list. The current list must have at least 15
            // entries, or the index throws.
            for (var i = 0; i < 5; i++)
            {
                newStrings[10 + i] = strings[10 + i];
                reversedLookup.Add(strings[10 + i], (ClassObjectMember.MemberTypes)(10 + i));
            }
            // This changes global state. After one export, the type drop-downs everywhere show the
            // JSON names, and ClassObjectMemberPropertyNames maps those names back to types.
            ClassObjectMember.MemberTypeDisplayStrings.Clear();
            foreach (var t in newStrings)
            {
                ClassObjectMember.MemberTypeDisplayStrings.Add(t);
            }
            ClassObjectMember.ClassObjectMemberPropertyNames = reversedLookup;
            

            //if rules are written out do json formating
            writer.WriteLine(ModelFileStringConstsJSON.ConceptStart);
            // Each concept becomes one object. Its closing brace is followed by a comma unless it
            // is the last concept.
            for (int i = 0; i < Rules.Count; i++)
            {
                Rule tmpRule = Rules[i];
                writer.WriteLine(ModelFileStringConstsJSON.ConceptName + tmpRule.RuleName);
                writer.WriteLine();
                // The codelets array is written only when the concept has at least one condition.
                // The levels are always written in the order at, above, then below expectation.
                if (tmpRule.ConditionsContainer.TotalConditionsCount > 0)
                {
                    writer.WriteLine(" \\\"codelets\\\": [");
                   
                    for ( int level = 0; level < 3; level++ )
                    {
                        System.Collections.Generic.List<Condition> allConditions = null;

                        if (level == 0)
                        {
                            allConditions = tmpRule.ConditionsContainer.AtExpectationConditions;
                        }
                        else if (level == 1)
                        {
                            allConditions = tmpRule.ConditionsContainer.AboveExpectationConditions;
                        }
                        else
                        {
                            allConditions = tmpRule.ConditionsContainer.BelowExpectationsConditions;
                        }
                        for (int cur = 0; cur < allConditions.Count; cur++)
                        {
                            Condition tmpCond = (Condition)allConditions[cur];
                            writer.Write(ModelFileStringConstsJSON.ConceptCodelet);
                            // The nested quotes appear in the file as backslash-quote pairs, which
                            // suggests the whole section is meant to sit inside an outer JSON
                            // string value.
                            writer.Write(" {\\\"codeletType\\\": " );
                            writer.Write("\\\"condition\\\", \\\"condType\\\": ");
                            if (level == 0)
                            {
                                writer.Write("\\\"atExpectation\\\",");
                            }
                            else if (level == 1)
                            {
                                writer.Write("\\\"aboveExpectation\\\",");
                            }
                            else
                            {
                                writer.Write("\\\"belowExpectation\\\",");
                            }
                            System.Collections.Generic.List<String> tmpStr = tmpCond.getTextToFile();
                            // The list that getTextToFile returns has a length that decides the
                            // layout. One entry is written as the type alone. Three entries is
                            // either BEFORE/AFTER or "left op right". Five entries is a function
                            // call with a return member. Six entries is a mixed form. Any other
                            // length writes an empty codelet.
                            if (tmpStr.Count == 1)
                                writer.Write(ModelFileStringConstsJSON.CondType + "\\\"" + tmpStr[0] + "\\\"");
                            else if (tmpStr.Count == 3)
                            {
                                if (tmpStr[0] == "BEFORE" || tmpStr[0] == "AFTER")
                                    writer.Write(ModelFileStringConstsJSON.CondType + "\\\"" + tmpStr[0] + "\\\"");
                                else
                                {
                                    writer.Write(ModelFileStringConstsJSON.CondLeft + "\\\"");
                                    for (int j = 0; j < tmpStr.Count; j++)
                                    {
                                        // For a three-entry list, index 1 is the operator. The
                                        // CondRight marker follows it, so the output is left, then
                                        // CondOp with the operator, then CondRight with the right
                                        // side.
                                        if (j == 1)
                                            writer.Write(ModelFileStringConstsJSON.CondOp + tmpStr[j] + " " +ModelFileStringConstsJSON.CondRight);
                                        else
                                            writer.Write(tmpStr[j]);
                                    }
                                    writer.Write("\\\"");
                                }
                            }
                            else if (tmpStr.Count == 5)
                            {
                                // Five entries means a function call: the name, x, y and z
                                // parameters, and the member read from the returned object, e.g.
                                // f(1 , 2 , 3)::m.
                                writer.Write(ModelFileStringConstsJSON.CondLeft + "\\\"" + tmpStr[0] + "(" + tmpStr[1] + " , " + tmpStr[2] + 
                                    " , " + tmpStr[3] + ")" + "::" + tmpStr[4] + "\\\"");
                            }
                            else if (tmpStr.Count == 6)
                            {
                                writer.Write(ModelFileStringConstsJSON.CondLeft + "\\\"");
                                for (int j = 0; j < tmpStr.Count; j++)
                                {
                                    // The operator marker goes in only when entry 1 is exactly
                                    // "Object". Index 3 closes the parenthesis and starts the
                                    // returned member.
                                    if (j == 2 && tmpStr[1] == "Object" )
                                        writer.Write(ModelFileStringConstsJSON.CondOp + tmpStr[j] + " " + ModelFileStringConstsJSON.CondRight);
                                    else if (j == 3)
                                        writer.Write(")::" + tmpStr[j]);
                                    else
                                        writer.Write(tmpStr[j]);
                                }
                                writer.Write("\\\"");
                            }
                            writer.Write("}");
                            // Compares the index within one level against the total count across
                            // all levels. So every condition except one near the very end gets a
                            // comma, and the comma after each level is written below as well.
                            if (cur < tmpRule.ConditionsContainer.TotalConditionsCount -1 )
                            {
                                writer.WriteLine(",");
                            }
                        }
                        // After each of the first two levels a comma is written, even when that
                        // level is empty. Empty levels can therefore leave extra commas in the
                        // array.
                        if (level == 2)
                            writer.WriteLine("");
                        else
                            writer.WriteLine(",");
                    }
                    writer.WriteLine("  ],");
                }
                // Tactics are written only when TacticsCollection has entries. Message tactics
                // come first, then audio tactics, all in one object.
                if (tmpRule.RuleTactics.TacticsCollection.Count > 0)
                {
                    writer.WriteLine(" \\\"Tactics\\\": {");
                    for ( int t = 0; t < tmpRule.RuleTactics.MessageTacticsCollection.Count; t++)
                    {
                        Tactic curTactic = tmpRule.RuleTactics.MessageTacticsCollection[t];
                        writer.WriteLine(ModelFileStringConstsJSON.ConceptTacticType + "\\\"" + curTactic.TacticName + "\\\": {");
                        writer.WriteLine(" \\\"DKFStrategyDatum\\\" : \"" + curTactic.DKFStrategyHandler + "\",");
                        writer.WriteLine(" \\\"DKFStrategyKey\\\" : \"" + curTactic.DKFKeyName + "\",");
                        writer.WriteLine(" \\\"tacticLocation\\\" : \"" + "Message" + "\",");
                        writer.WriteLine(" \\\"tacticType\\\" : \"" + curTactic.TacticType + "\",");
                        writer.WriteLine(" \\\"tacticData\\\" : \"" + curTactic.Content + "\"");
                        writer.Write("}");
                        // The last message tactic still needs a comma when audio tactics follow,
                        // so the two groups join into one valid list.
                        if (t < tmpRule.RuleTactics.MessageTacticsCollection.Count - 1)
                            writer.WriteLine(",");
                        else if (tmpRule.RuleTactics.AudioTacticsCollection.Count > 0)
                            writer.WriteLine(",");
                        else
                            writer.WriteLine("");
                    }
                    for ( int t = 0; t < tmpRule.RuleTactics.AudioTacticsCollection.Count; t++)
                    {
                        Tactic curTactic = tmpRule.RuleTactics.AudioTacticsCollection[t];
                        writer.WriteLine(ModelFileStringConstsJSON.ConceptTacticType + "\\\"" +curTactic.TacticName + "\\\": {");
                        writer.WriteLine(" \\\"DKFStrategyDatum\\\" : \"" + curTactic.DKFStrategyHandler + "\",");
                        writer.WriteLine(" \\\"DKFStrategyKey\\\" : \"" + curTactic.DKFKeyName + "\",");
                        writer.WriteLine(" \\\"tacticLocation\\\" : \"" + "Audio" + "\",");
                        writer.WriteLine(" \\\"tacticType\\\" : \"" + curTactic.TacticType + "\",");
                        writer.WriteLine(" \\\"tacticData\\\" : \"" + curTactic.Content + "\"");
                        writer.Write("}");
                        if (t != tmpRule.RuleTactics.AudioTacticsCollection.Count - 1)
                            writer.WriteLine(",");
                        else
                            writer.WriteLine("");
                    }
                    writer.WriteLine(" }");
                }
                // Transitions are written as pairs of ToState and tactic name. FromState is not
                // written.
                if (tmpRule.StateTransitions.Count > 0)
                {
                    writer.WriteLine(" \\\"Transitions\\\": [");
                    for (int k = 0; k < tmpRule.StateTransitions.Count; k++)
                    {
                        StateTransition curTrans = tmpRule.StateTransitions[k];
                        writer.Write(" \\\"" + curTrans.ToState + "\\\" : \\\"" + curTrans.getTacticName() + "\\\"");
                        if (k < tmpRule.StateTransitions.Count - 1)
                            writer.WriteLine(",");
                        else
                            writer.WriteLine("");
                    }
                    writer.WriteLine(" ]");
                }
                // Only the last concept's closing brace has no comma after it.
                if (i == Rules.Count - 1)
                    writer.WriteLine("}");
                else
                    writer.WriteLine("},");
            }
            writer.WriteLine(ModelFileStringConstsJSON.ConceptEnd);
            writer.Close();
            // The success message appears once the writer is closed. It is also reached when there
            // are no concepts.
            System.Windows.MessageBox.Show("JSON file exported to " + filename, "Export Successfull!");
        }
    }
}
