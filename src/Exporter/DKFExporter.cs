using System;
using System.Collections.Generic;
using System.Linq;

namespace SimileWorkbench.Exporter
{
    /// <summary>
    /// Writes the rules of the view model as a scenario XML file, then rewrites that file as text
    /// to strip the repeated p0 namespace declarations.
    /// </summary>
    public class DKFExporter
    {
        private WorkbenchViewModel _vm;

        public DKFExporter(WorkbenchViewModel viewModel)
        {
            _vm = viewModel;
        }

        
        /// <summary>
        /// Always returns true, so failures show up only as exceptions. A path not ending in
        /// ".dkf.xml" leaves ixsFileLocation and the scenario name equal to the full path or file
        /// name.
        /// </summary>
        public bool export(string fileLocation)
        {
            string ixsFileLocation = fileLocation.Replace(".dkf.xml", ".ixs");
            Boolean success = true;
            /*
             * XML STUFF
             */
            //Creates the XML Writer settings
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            //Creates the writer with the settings and a fileLocation
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(fileLocation, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("Scenario");
            //Retreives the name of the file to give our Scenario element a name attribute
            string name = "";

            // Takes the text after the last backslash, or the whole path when there is none
            // (LastIndexOf gives -1, so +1 gives 0).
            name = fileLocation.Substring(fileLocation.LastIndexOf('\\') + 1);

            name = name.Replace(".dkf.xml", String.Empty);
            //Writes the Scenario name atribute
            writer.WriteAttributeString("name", name);

            // These declarations set the prefixes on the root element. The p0 declarations the
            // writer adds on nested strategy elements are removed after the file is written.
            writer.WriteAttributeString("xmlns", "c0", null, "http://GIFT.com/common");
            writer.WriteAttributeString("xmlns", "l0", null, "http://GIFT.com/learnerActions");
            writer.WriteAttributeString("xmlns", "p0", null, "http://GIFT.com/pedagogicalStrategy");
            writer.WriteAttributeString("xmlns", "x0", null, "http://www.w3.org/2001/XMLSchema");
            writer.WriteStartElement("resources");
            writer.WriteComment("<c0:surveyContext>Please Implement</c0:surveyContext>");
            writer.WriteElementString("AvailableLearnerActions",null);
            writer.WriteEndElement(); //resources
            writer.WriteStartElement("assessment");
            //Apparently the Tasks element has to be under the assessment element for the DKF interpreter to function
            writer.WriteStartElement("tasks");
            //Creation - Training node
            int nodeCount = _vm.Rules.Count;

            // The task is node 1, so concept node ids start at 2. Rule i gets id i + 2 in
            // endTriggers, concepts and stateTransitions, and the three loops must keep the same
            // rule order.
            writer.WriteStartElement("task"); /////////////////////////           Task ///////////////////////////////////////////
            writer.WriteAttributeString("name", "training");
            writer.WriteAttributeString("nodeId", "1");
            //Creation of all of the End Triggers
            writer.WriteStartElement("endTriggers");
            for (int i = 0; i < _vm.Rules.Count; ++i)
            {
                if (_vm.Rules[i].EndConcept == true)
                {
                    writer.WriteStartElement("conceptEnded");
                    // Rule index 0 becomes node 2, matching the id its concept gets below.
                    writer.WriteAttributeString("nodeId", (i+2).ToString());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
            //Creation of all the concept elements
            writer.WriteStartElement("concepts");
            string giftHomePath = _vm.GiftHomePath;

            for (int i = 0; i < nodeCount; ++i)
            {
                // The concept name only drops spaces ("Check Fuel" becomes "CheckFuel"), but the
                // condition key is lower-cased with underscores ("check_fuel"). Both are derived
                // from the same RuleName.
                string ruleName = _vm.Rules[i].RuleName.Replace(" ", String.Empty);
                writer.WriteStartElement("concept"); //////////////////////////////////////////////////
                writer.WriteAttributeString("name", ruleName);
                //Needs to be nodeId + 1 
                writer.WriteAttributeString("nodeId", (i + 2).ToString());
                //conditions element
                writer.WriteStartElement("conditions");
                writer.WriteStartElement("condition");
                writer.WriteElementString("conditionImpl", "domain.knowledge.condition.SIMILEInterfaceCondition");
                writer.WriteStartElement("input");
                writer.WriteStartElement("SIMILEConditionInput");
                    writer.WriteElementString("configurationFile", ixsFileLocation);
                    writer.WriteElementString("conditionKey", _vm.Rules[i].RuleName.ToLower().Replace(' ', '_'));
                    writer.WriteEndElement(); //SIMILEConditionInput
                writer.WriteEndElement(); //input
                //If We have the Data Fill it in
                if (_vm.Rules[i].DefaultAssessment != null && _vm.Rules[i].DefaultAssessment.Length > 0)
                {
                    writer.WriteStartElement("default");
                    writer.WriteAttributeString("assessment", _vm.Rules[i].DefaultAssessment);
                    writer.WriteEndElement(); //default
                }
                
                writer.WriteEndElement();//condition
                writer.WriteEndElement(); //conditions
                writer.WriteEndElement(); //concept
            }
            writer.WriteEndElement(); //concepts

            writer.WriteEndElement(); //task
            writer.WriteEndElement(); //tasks
            //Creation of Objects
            writer.WriteStartElement("objects");
            //For some reason it requires this nonsense element even though it's not needed
            writer.WriteElementString("waypoints", null); 
            
            writer.WriteEndElement(); //objects
            //End of the assessment
            writer.WriteEndElement();
            writer.WriteStartElement("actions");

            writer.WriteStartElement("stateTransitions");
            //Iterate through all of the rules and call a function to define the state transitions for each one
            for (int i = 0; i < _vm.Rules.Count; ++i)
            {
                this.writeStateTransitions(_vm.Rules[i], ref writer, (i + 2));

            }
            writer.WriteEndElement();
            //Write tactics now
            writer.WriteStartElement("instructionalStrategies");
            for (int i = 0; i < _vm.Rules.Count; ++i)
            {
                this.writeTactics(_vm.Rules[i], ref writer);
            }

            writer.WriteEndElement(); //instructionalStrategies
            writer.WriteEndElement();//actions
            writer.WriteEndElement(); //Scenario
            writer.Close();
            //Reading a file into a string and then stripping out any bad data (multiple child nodes) then writing it 
            System.IO.StreamReader readingStream = new System.IO.StreamReader(fileLocation);
            string contents = "";
            while (!(readingStream.EndOfStream))
            {
                string line = readingStream.ReadLine();
                contents = contents + line + '\n';
                if (line.Contains("<resources>"))
                    break;
            }
            while (!readingStream.EndOfStream)
            {
                string line = readingStream.ReadLine();

                // After resources, removes the first " xmlns:p0=..." attribute on a line, from the
                // space before it up to the second double quote on that line. This assumes the
                // first quote on the line belongs to that attribute. A line with no quote stops
                // the copy and drops the rest of the file.
                if (line.Contains("xmlns:p0"))
                {
                    int startindex = line.IndexOf(" xmlns:p0");

                    int firstQuote = line.IndexOf('"');
                    if (firstQuote < 0)
                        break;
                    int secondQuote = line.IndexOf('"', firstQuote + 1);
                    // With startindex -1 (no leading space), Remove throws.
                    line = line.Remove(startindex, secondQuote - startindex + 1);

                }
                contents = contents + line + '\n';
            }
            readingStream.Close();
            // The StreamWriter overwrites the file in UTF-8. Every line, including the last one,
            // ends with "\n".
            System.IO.StreamWriter writingStream = new System.IO.StreamWriter(fileLocation);
            writingStream.Write(contents);
            writingStream.Close();
            return success;
        }

        /// <summary>
        /// Upper-cases the first letter and the letter after the first underscore, and drops that
        /// underscore: "not_started" becomes "NotStarted". Later underscores are kept. An empty
        /// string throws, and so does a trailing underscore.
        /// </summary>
        private string convertStateToDKFFormat(string state)
        {
            int tempIndex;
            string outputString = "";
            tempIndex = state.IndexOf('_');
            if (tempIndex < 0)
            {
                outputString = state;
                Char temp = outputString[0];
                outputString = outputString.Remove(0, 1);
                outputString = outputString.Insert(0, (temp.ToString()).ToUpper());
            }
            else
            {
                outputString = state;
                Char temp = outputString[0];
                outputString = outputString.Remove(0, 1);
                outputString = outputString.Insert(0, (temp.ToString()).ToUpper());
                temp = outputString[tempIndex + 1];
                outputString = outputString.Remove(tempIndex + 1, 1);
                outputString = outputString.Insert(tempIndex + 1, (temp.ToString()).ToUpper());
                outputString = outputString.Remove(tempIndex, 1);

            }
            return outputString;
            
        }

        /* Loops through a rule and writes all of its state transition elements
         * stateTransition --> LogicalExpression --> performanceNode --> previous
         * It then writes the name of the Strategy 
         */

        private void writeStateTransitions(Rule rule, ref System.Xml.XmlWriter writer, int nodeID)
        {
            for (int i = 0; i < rule.StateTransitions.Count; ++i)
            {
                StateTransition currentTransition = rule.StateTransitions[i];
                writer.WriteStartElement("stateTransition");
                writer.WriteStartElement("LogicalExpression");
                writer.WriteStartElement("performanceNode");
                writer.WriteAttributeString("name", rule.RuleName.ToLower().Replace(' ', '_'));
                writer.WriteAttributeString("nodeId", nodeID.ToString());
                //From State
                writer.WriteElementString("previous", currentTransition.FromState);
                //To State
                writer.WriteElementString("current", currentTransition.ToState);

                writer.WriteEndElement(); //performanceNode
                writer.WriteEndElement(); //LogicalExpression
                //The tactic we are going to deploy
                Tactic tactic = currentTransition.TransitionTactic;
                writer.WriteStartElement("strategyChoices");
                writer.WriteStartElement("strategyRef");
                writer.WriteAttributeString("name", tactic.TacticName);
                writer.WriteEndElement(); //strategyRef
                writer.WriteEndElement(); //strategyChoices

                writer.WriteEndElement(); //stateTransition
            }
        }

        /// <summary>
        /// Writes one strategy per tactic of the rule. Tactics shared by several rules are written
        /// once for each rule.
        /// </summary>
        private void writeTactics(Rule rule, ref System.Xml.XmlWriter writer)
        {
            for (int i = 0; i < rule.RuleTactics.TacticsCollection.Count; ++i)
            {
                Tactic tactic = rule.RuleTactics.TacticsCollection[i];

                writer.WriteStartElement("strategy");
                writer.WriteAttributeString("name", tactic.TacticName);
                // Namespace "strategy" has no prefix on the root, so p0 is declared again on this
                // element. export removes that declaration afterwards.
                writer.WriteStartElement("p0","instructionalIntervention", "strategy");
                writer.WriteStartElement("p0", "strategyHandler", "strategy");

                string strategyHandler = tactic.DKFStrategyHandler;
                //If the strategy Handler isn't set, set it to a default
                if (strategyHandler.Length == 0)
                    strategyHandler = "domain.knowledge.strategy.DefaultStrategyHandler";
                
                writer.WriteElementString("p0", "impl", "strategyHandler", strategyHandler);

                writer.WriteEndElement(); //StrategyHandler                    
                writer.WriteStartElement("p0", "feedback", "strategy");

                // Only the default and TC3 handlers get feedback content. Any other handler, or
                // another tactic type, leaves the feedback element empty.
                if (strategyHandler == "domain.knowledge.strategy.DefaultStrategyHandler")
                {
                    //See if it is a specific type of tactic
                    if (tactic is MessageTactic)
                    {
                        writer.WriteStartElement("p0", "mediaSemantics", "feedback");
                        writer.WriteElementString("p0", "Avatar", "feedback", "Explicit Feedback within Game-Based Training/FeedbackExperimentAvatar/Output/FeedbackExperimentAvatar.html");
                        writer.WriteElementString("p0", "key-name", "feedback", tactic.DKFKeyName);
                        writer.WriteEndElement(); //mediaSemantics
                    }
                    else if (tactic is AudioTactic)
                    {
                        writer.WriteStartElement("p0", "audio", "feedback");
                        // GIFT_HOME has no trailing separator, so Path.Combine puts one before the
                        // file name: "C:\\gift" and "alarm" give "C:\\gift\\alarm.ogg". With
                        // GIFT_HOME unset the file name stands alone.
                        string audioPath = System.IO.Path.Combine(_vm.GiftHomePath ?? "", (tactic as AudioTactic).Audio);
                        writer.WriteElementString("p0", "OGGFile", "feedback", audioPath + ".ogg");
                        writer.WriteElementString("p0", "MP3File", "feedback", audioPath + ".mp3");
                        writer.WriteEndElement(); //audio
                    }
                }
                if (strategyHandler == "domain.knowledge.strategy.TC3StrategyHandler")
                {
                    if (tactic is MessageTactic)
                    {
                        writer.WriteStartElement("p0", "message", "feedback");
                        writer.WriteElementString("p0", "content", "feedback", ((tactic as MessageTactic).Message));
                        writer.WriteEndElement();
                    }
                }
                
                writer.WriteEndElement(); //feedback
                writer.WriteEndElement(); //instructionalIntervention
                writer.WriteEndElement(); //Strategy
            }
        }
    }
}
