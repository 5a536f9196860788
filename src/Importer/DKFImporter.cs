using System;
using System.Xml;
using System.IO;
using System.Windows;
using System.Collections.Generic;

namespace SimileWorkbench.Importer
{
    /// <summary>
    /// Reads a training configuration file, imports each linked configuration file once per
    /// importer instance, and matches concepts and strategies to rules and tactics by name.
    /// </summary>
    class DKFImporter
    {
        /// <summary>
        /// These two fields reset on each importDKF call. _importedIXSFiles and _conceptEndedNode
        /// carry over between calls on the same instance.
        /// </summary>
        bool _giftHomeWarningDisplayed = false;
        WorkbenchViewModel _vm;
        string _lastIXSFileAttempt = "";


        List<string> _importedIXSFiles = new List<string>();

        /// <summary>
        /// This member is used to indicate the Node associated with the end concept.
        /// </summary>
        private int _conceptEndedNode = -1;
       
        public DKFImporter(WorkbenchViewModel vm)
        {
            _vm = vm;
        }

        public bool importDKF(string filePath)
        {
            _giftHomeWarningDisplayed = false;
            _lastIXSFileAttempt = "";

            // Stays false once any element fails to parse; parseStrategy and parseXMLElement
            // return true on success.
            bool parsedOk = true;
            XmlReader reader = XmlReader.Create(filePath);

            // this string represents the name of the current concept
            string curConcept = "";

            // string for all rules within the drools
            string currentStrategy = "";
            string endConceptNodeName = "";
            List<string> allRules = new List<string>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "concept")
                        {
                            curConcept = reader.GetAttribute("name");
                            allRules.Add(curConcept);
                            // A missing nodeId converts to 0, so it matches the end node when that
                            // node id is 0.
                            int nodeId = Convert.ToInt32(reader.GetAttribute("nodeId"));
                            if (nodeId == _conceptEndedNode)
                            {
                                endConceptNodeName = curConcept;
                            }
                        }
                        else if (reader.Name == "strategy")
                        {
                            currentStrategy = reader.GetAttribute("name");
                            // parseStrategy reads ahead to p0:impl, so the parseXMLElement call
                            // below sees the reader at that later position.
                            parsedOk = parseStrategy(ref reader) && parsedOk;
                        }
                        else if (reader.Name == "conceptEnded")
                        {
                            _conceptEndedNode = Convert.ToInt32(reader.GetAttribute("nodeId"));
                        }
                        // Runs for every element, including the concept, strategy and conceptEnded
                        // elements handled just above.
                        parsedOk = parseXMLElement(ref reader, ref curConcept, ref currentStrategy) && parsedOk;
                        break;
                }

            }
            reader.Close();

            // mark the rule that ends the concept, and add each concept of the file that is not
            // a rule yet into the workbench
            {
                for (int i = 0; i < allRules.Count; i++)
                {
                    // The names are compared with spaces and underscores removed, so the file's
                    // "CheckFuel" matches the rule "Check_Fuel".
                    string nameToSearch = allRules[i].Replace(" ", string.Empty).Replace("_", string.Empty).ToLower();

                    // search within the rule view model
                    bool found = false;
                    for (int j = 0; j < _vm.Rules.Count; j++)
                    {
                        // Rule names are compared with spaces and underscores removed and case
                        // ignored, so "My Rule" and "My_Rule" match "myrule".
                        string correctRuleName = _vm.Rules[j].RuleName.Replace(" ", string.Empty).Replace("_", string.Empty).ToLower();

                        if (correctRuleName == nameToSearch)
                        {
                            found = true;

                            // mark the rule that ends the concept
                            if (endConceptNodeName.Replace(" ", string.Empty).Replace("_", string.Empty).ToLower() == nameToSearch)
                            {
                                _vm.Rules[j].EndConcept = true;
                            }
                            break;
                        }
                            
                    }

                    // didn't find the rule, add it
                    if (!found)
                    {
                        Rule newRule = new Rule(_vm, null);
                        newRule.RuleName = allRules[i];
                        if (endConceptNodeName.Replace(" ", string.Empty).Replace("_", string.Empty).ToLower() == nameToSearch)
                        {
                            newRule.EndConcept = true;
                        }
                        _vm.Rules.Add(newRule);
                        _vm.OnPropertyChanged("SchemaViewCollection");
                    }
                }
            }

            return parsedOk;
        }

        /// <summary>
        /// Handles one element. A false return only comes from a failed configuration import or
        /// state transition.
        /// </summary>
        bool parseXMLElement(ref XmlReader reader, ref string ruleName, ref string tacticName)
        {
            // check for warning on the path
            string giftFolderPath = _vm.GiftHomePath;
            string ixsFilename;
            switch (reader.Name)
            {
                case "configurationFile":
                    // determine if GIFT_HOME is set
                    ixsFilename = reader.ReadElementContentAsString();
                    if (giftFolderPath != null && giftFolderPath.Length > 0)
                    {
                        // check if the path has already been defined
                        if (!ixsFilename.Contains(":\\"))
                        {
                            ixsFilename = giftFolderPath + "\\Domain\\" + ixsFilename;
                        }
                    }
                    else
                    {
                        // error message, default path for defaults not set
                        if (!_giftHomeWarningDisplayed)
                        {
                            // Shown once per importDKF call. The filename is then used exactly as
                            // written in the file.
                            MessageBox.Show("GIFT_HOME path not set.  Please set the path within config/config.ini");
                            _giftHomeWarningDisplayed = true;
                        }
                    }

                    // check to see if we've already imported the file
                    bool alreadyImported = false;
                    for (int fileCounter = 0; fileCounter < _importedIXSFiles.Count; fileCounter++)
                    {
                        // Exact string comparison, so the same file written with different case or
                        // a different path form is imported again.
                        if (_importedIXSFiles[fileCounter] == ixsFilename)
                        {
                            alreadyImported = true;
                            break;
                        }
                    }
                    if (alreadyImported)
                    {
                        // don't import the file again
                        break;
                    }

                    // import the IXS file into the workbench
                    IXSImporter importer = new IXSImporter(_vm);
                    bool worked = importer.importFromFile(ixsFilename);
                    if(!worked)
                    {
                        // don't show the same error message twice in a row
                        if (_lastIXSFileAttempt != ixsFilename)
                        {
                            // Suppresses the message only when the same file fails on consecutive
                            // attempts.
                            MessageBox.Show("Error importing configuration file: " + ixsFilename);
                            _lastIXSFileAttempt = ixsFilename;
                        }
                        return false;
                    }
                    // Recorded only after a successful import, so a failed file is retried the
                    // next time it is referenced.
                    _importedIXSFiles.Add(ixsFilename);

                    _vm.addImportedDataToViewModel(ref importer);

                    break;

                case "default":
                    // IT IS IMPORTANT THAT THIS CASE BLOCK OCCURS BEFORE HANDLING THE RULE TACTIC CONDITIONS***
                    string tempDefaultAssessment = reader.GetAttribute("assessment");
                    bool foundRuleAlready = false;

                    for (int i = 0; i < _vm.Rules.Count; i++)
                    {
                        // get the name
                        string currentRuleName = _vm.Rules[i].RuleName;
                        currentRuleName = currentRuleName.Replace(" ", string.Empty).Replace("_", string.Empty);

                        // see if they are the same
                        if (currentRuleName.ToLower() == ruleName.Replace(" ", string.Empty).Replace("_", string.Empty).ToLower())
                        {
                            _vm.Rules[i].DefaultAssessment = tempDefaultAssessment;
                            foundRuleAlready = true;
                        }
                    }

                    // unable to associate the default assessment with a rule because the rule doesn't exist in the configuration file
                    // create a new rule instead
                    if (!foundRuleAlready)
                    {
                        // create new rule
                        Rule newRule = new Rule(_vm, null);
                        newRule.RuleName = ruleName;
                        newRule.DefaultAssessment = tempDefaultAssessment;
                        _vm.Rules.Add(newRule);
                    }
                    // clear the rule name since the next case is not specific to rule but specific to tactic
                    ruleName = "";
                    break;


                case "stateTransition":
                    bool result = parseStateTransition(ref reader);

                    if (!result)
                        return false;
                    break;

                // The key name is read once, as ReadElementContentAsString moves the reader
                // forward; the first tactic of the strategy's name in each rule gets it.
                case "p0:key-name":
                    string keyName = reader.ReadElementContentAsString();
                    // get the rule associated with the key
                    // the rule has already been added by this point in the parsing
                    for (int ruleCounter = 0; ruleCounter < _vm.Rules.Count; ruleCounter++)
                    {
                        for (int tacticCounter = 0; tacticCounter < _vm.Rules[ruleCounter].RuleTactics.TacticsCollection.Count; tacticCounter++)
                        {
                            Tactic nextTactic = _vm.Rules[ruleCounter].RuleTactics.TacticsCollection[tacticCounter];
                            string tempTacName = nextTactic.TacticName.Replace(" ", string.Empty).ToLower();
                            if (tempTacName == tacticName.Replace(" ", string.Empty).ToLower())
                            {
                                nextTactic.DKFKeyName = keyName;
                                break;
                            }
                        }
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Scans forward to the first p0:impl element and returns false if none is found before end
        /// of file.
        /// </summary>
        bool parseStrategy(ref XmlReader reader)
        {
            // read the name of the strategy
            string stratName = reader.GetAttribute("name");
            string stratHandler = "";

            bool lookingForHandler = true;
            while( lookingForHandler && !reader.EOF)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "p0:impl")
                    {
                        stratHandler = reader.ReadElementContentAsString();
                        lookingForHandler = false;
                    }
                }
            }

            // make sure we read the data successfully, return false otherwise
            if (stratHandler.Length == 0)
                return false;

            // associate the strategy with the tactic
            for (int ruleCounter = 0; ruleCounter < _vm.Rules.Count;ruleCounter++)
            {
                for (int tacCounter = 0; tacCounter < _vm.Rules[ruleCounter].RuleTactics.TacticsCollection.Count; tacCounter++)
                {
                    Tactic curTac = _vm.Rules[ruleCounter].RuleTactics.TacticsCollection[tacCounter];
                    if (curTac.TacticName.ToLower() == stratName.ToLower())
                    {
                        // found the tactic that matches the strategy, associate the strategy
                        curTac.DKFStrategyHandler = stratHandler;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the elements up to strategyRef but keeps none of them. It returns true once it
        /// reaches strategyRef, and false if the file ends first.
        /// </summary>
        bool parseStateTransition(ref XmlReader reader)
        {
            bool workedOk = false;

            bool lookingForFinalElement = true;
            while (lookingForFinalElement && !reader.EOF)
            {
                reader.Read();
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "performanceNode")
                        {
                            string nodeName = reader.GetAttribute("name");
                        }
                        else if (reader.Name == "previous")
                        {
                            string previousState = reader.ReadElementContentAsString();
                        }
                        else if (reader.Name == "current")
                        {
                            string currentState = reader.ReadElementContentAsString();
                        }
                        else if (reader.Name == "strategyRef")
                        {
                            string strategyName = reader.GetAttribute("name");
                            lookingForFinalElement = false;
                            workedOk = true;
                        }
                        break;
                }

            }
            return workedOk;
        }
    }
}
