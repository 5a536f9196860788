/*
 * Holds the whole editable model of the workbench (concepts, which are Rule objects, plus classes,
 * enums, object instances, points and segments) together with the state of each entry form, and
 * exposes them to a WPF window through bindable properties and ICommand objects. Each command
 * object only calls back into one method here, so the button logic lives in this class. Files come
 * in through the IXS, JSON, DKF and import-script importers, whose results are copied into these
 * collections, and go out through IXSExporter, JSONExporter and generateSyntax, which fills
 * SyntaxText. saveSyntax turns edited SyntaxText back into the model. Most setters raise
 * PropertyChanged both for their own name and for the visibility properties computed from them,
 * and that is how the editors show and hide.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using SimileWorkbench.Importer;
using SimileWorkbench.Exporter;

namespace SimileWorkbench
{
    /// <summary>
    /// Change notification goes through INotifyPropertyChanged with property names passed as
    /// strings, so renaming a property means renaming every string that refers to it.
    /// </summary>
    public class WorkbenchViewModel : DependencyObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The same collection instance lives for the whole lifetime of the object: in this class
        /// it is only cleared and added to, never reassigned, so bindings to Rules stay connected.
        /// </summary>
        private ObservableCollection<Rule> _rules = new ObservableCollection<Rule>();

        /// <summary>
        /// Each command property is set once in allocateCommands; nothing in this class assigns
        /// them again.
        /// </summary>
        public ICommand ImportConceptModelCommand { get; set; }
        public ICommand AddNewRuleCommand { get; set; }
        public ICommand AddNewConditionCommand { get; set; }
        public ICommand AddNewEnumCommand { get; set; }
        public ICommand AddNewEnumMemberCommand { get; set; }
        public ICommand AddNewClassCommand { get; set; }
        public ICommand AddNewClassMemberCommand { get; set; }
        public ICommand RemoveRuleCommand { get; set; }
        public ICommand RemoveEnumCommand { get; set; }
        public ICommand RemoveClassCommand { get; set; }
        public ICommand CreateNewProjectCommand { get; set; }
        public ICommand CloseProjectCommand { get; set; }
        public ICommand SaveProjectCommand { get; set; }
        public ICommand LoadProjectCommand { get; set; }
        public ICommand ExitApplicationCommand { get; set; }
        public ICommand AddNewTacticCommand { get; set; }
        public ICommand GenerateSyntaxCommand { get; set; }
        public ICommand SaveSyntaxCommand { get; set; }
        public ICommand ExportDKFCommand { get; set; }
        public ICommand ExportJSONCommand { get; set; }
        public ICommand ImportDKFCommand { get; set; }
        public ICommand AddNewTransitionCommand { get; set; }
        public ICommand ImportGiftModelCommand { get; set; }
        public ICommand ImportJSONModelCommand { get; set; }
        public ICommand AddNestedConceptCommand { get; set; }
        public ICommand AddNewNestedConceptConditionCommand { get; set; }
        public ICommand OpenConfigWindowCommand { get; set; }
        public ICommand AddNewObjectInstanceCommand { get; set; }
        public ICommand RemoveObjectInstanceCommand { get; set; }
        public ICommand AddNewPointCommand { get; set; }
        public ICommand RemovePointCommand { get; set; }
        public ICommand AddNewSegmentCommand { get; set; }
        public ICommand RemoveSegmentCommand { get; set; }

        /// <summary>
        /// The constructor calls this before anything else, so every command property is non-null
        /// by the time the constructor returns. Each command keeps a reference to this view model
        /// and forwards Execute to a single method on it.
        /// </summary>
        private void allocateCommands()
        {
            ImportConceptModelCommand = new Commands.ImportConceptModelCommand(this);
            AddNewRuleCommand = new Commands.AddNewRuleCommand(this);
            AddNewConditionCommand = new Commands.AddNewConditionCommand(this);
            AddNewEnumCommand = new Commands.AddNewEnumCommand(this);
            AddNewEnumMemberCommand = new Commands.AddNewEnumMemberCommand(this);
            AddNewClassCommand = new Commands.AddNewClassCommand(this);
            AddNewClassMemberCommand = new Commands.AddNewClassMemberCommand(this);
            RemoveRuleCommand = new Commands.RemoveRuleCommand(this);
            RemoveEnumCommand = new Commands.RemoveEnumCommand(this);
            RemoveClassCommand = new Commands.RemoveClassCommand(this);
            CreateNewProjectCommand = new Commands.CreateNewProjectCommand(this);
            CloseProjectCommand = new Commands.CloseProjectCommand(this);
            SaveProjectCommand = new Commands.SaveProjectCommand(this);
            LoadProjectCommand = new Commands.LoadProjectCommand(this);
            ExitApplicationCommand = new Commands.ExitApplicationCommand(this);
            AddNewTacticCommand = new Commands.AddNewTacticCommand(this);
            GenerateSyntaxCommand = new Commands.GenerateSyntaxCommand(this);
            SaveSyntaxCommand = new Commands.SaveSyntaxCommand(this);
            ExportDKFCommand = new Commands.ExportDKFCommand(this);
            ExportJSONCommand = new Commands.ExportJSONCommand(this);
            ImportDKFCommand = new Commands.ImportDKFCommand(this);
            AddNewTransitionCommand = new Commands.AddNewTransitionCommand(this);
            ImportGiftModelCommand = new Commands.ImportGiftModelCommand(this);
            ImportJSONModelCommand = new Commands.ImportJSONModelCommand(this);
            AddNestedConceptCommand = new Commands.AddNestedConceptCommand(this);
            AddNewNestedConceptConditionCommand = new Commands.AddNewNestedConceptConditionCommand(this);
            OpenConfigWindowCommand = new Commands.OpenConfigWindowCommand(this);
            // The property named AddNewObjectInstanceCommand holds an AddObjectInstanceCommand,
            // whose parameter must be the name of the class to instantiate.
            AddNewObjectInstanceCommand = new Commands.AddObjectInstanceCommand(this);
            RemoveObjectInstanceCommand = new Commands.RemoveObjectInstanceCommand(this);
            AddNewPointCommand = new Commands.AddNewPointCommand(this);
            RemovePointCommand = new Commands.RemovePointCommand(this);
            AddNewSegmentCommand = new Commands.AddNewSegmentCommand(this);
            RemoveSegmentCommand = new Commands.RemoveSegmentCommand(this);
        }

        #region Public Methods

        public WorkbenchViewModel(Window mainWindow)
        {
            _mainWindow = mainWindow;
            allocateCommands();

            // The three CollectionContainers wrap new empty collections, so they add no items of
            // their own. The tree's visible roots are the five objects added further down, in the
            // order classes, enums, points, segments, instances.
            _schemaViewCollection = new CompositeCollection()
            {
                new CollectionContainer() { Collection = new ObservableCollection<SimileClasses>() },
                new CollectionContainer() { Collection = new ObservableCollection<SimileEnums>() },
                new CollectionContainer() { Collection = new ObservableCollection<ObjectInstancesContainer>() },
            };

            // The condition form starts on "At Expectation", one of the three level strings that
            // addNewCondition acts on.
            _newConditionLevel = "At Expectation";
            // These two strings are the ones addNewTactic compares against. A content type that is
            // neither of them passes validation but adds no tactic.
            _tacticContentTypes = new List<string>();
            _tacticContentTypes.Add("Message");
            _tacticContentTypes.Add("Audio");

            // Offered to the nested-concept form through NestedConceptArgumentOperators. The first
            // entry is the text "None" rather than an operator symbol.
            _nestedConceptArgumentOperators = new List<string>();
            _nestedConceptArgumentOperators.Add("None");
            _nestedConceptArgumentOperators.Add("&&");
            _nestedConceptArgumentOperators.Add("||");
            _nestedConceptArgumentOperators.Add("BEFORE");
            _nestedConceptArgumentOperators.Add("AFTER");
            // _conditionFunctions and _conditionFunctionReturnsObject are parallel lists: entry i
            // of the second says whether function i returns an object whose data member has to be
            // picked. Every add and removal in this class touches both lists at the same index so
            // that they stay aligned.
            _conditionFunctions = new ObservableCollection<string>();
            _conditionFunctionReturnsObject = new List<bool>();
            // The built-in distance function returns a plain value, so it needs no return member.
            // Each class added through addNewClass or addImportedDataToViewModel appends a
            // "nearest<ClassName>" entry that is flagged as returning an object.
            _conditionFunctions.Add("distanceToNearestSegment");
            _conditionFunctionReturnsObject.Add(false);

            _simileClasses = new SimileClasses(this);
            _simileEnums = new SimileEnums(this);
            _objectInstances = new ObjectInstancesContainer(this);

            _pointContainer = new Point3DInfoContainer(this);
            _segmentContainer = new LineSegment3DInfoContainer(this);

            // Adding the containers to the CompositeCollection puts them in as items, so each
            // container object becomes a root node of the schema tree.
            _schemaViewCollection.Add(_simileClasses);
            _schemaViewCollection.Add(_simileEnums);
            _schemaViewCollection.Add(_pointContainer);
            _schemaViewCollection.Add(_segmentContainer);
            _schemaViewCollection.Add(_objectInstances);

            CanUserEditSyntax = true;
        }

        public ObservableCollection<Rule> Rules
        {
            get { return _rules; }
        }

        /// <summary>
        /// Returned as a non-generic IList so that the CompositeCollection can be bound directly.
        /// After bulk imports the class raises a change for this name, which makes the bindings
        /// read it again even though the same object comes back.
        /// </summary>
        public System.Collections.IList SchemaViewCollection
        {
            get { return _schemaViewCollection; }
        }

        /// <summary>
        /// Setting the rule also raises changes for the three visibility properties computed from
        /// _selectedRule. Any new property that depends on the selected rule needs its name added
        /// to this setter.
        /// </summary>
        public Rule SelectedRule
        {
            get { return _selectedRule; }
            set 
            { 
                _selectedRule = value;

                OnPropertyChanged("SelectedRule");
                OnPropertyChanged("IsRuleEditorVisible");
                OnPropertyChanged("ShowSuperConceptLabel");
                OnPropertyChanged("NestedConceptConditionEditingVisible");
            }
        }

        /// <summary>
        /// Raises IsEnumEditorVisible as well, because that property is computed from
        /// _selectedEnum.
        /// </summary>
        public Enum SelectedEnum
        {
            get { return _selectedEnum; }
            set
            {
                _selectedEnum = value;

                OnPropertyChanged("SelectedEnum");
                OnPropertyChanged("IsEnumEditorVisible");
            }
        }

        /// <summary>
        /// Raises IsClassEditorVisible as well, because that property is computed from
        /// _selectedClass.
        /// </summary>
        public ClassObject SelectedClassObject
        {
            get { return _selectedClass; }
            set
            {
                _selectedClass = value;

                OnPropertyChanged("SelectedClassObject");
                OnPropertyChanged("IsClassEditorVisible");
            }
        }

        public ObjectInstance SelectedObjectInstance
        {
            get { return _selectedObjInstance; }
            set
            {
                _selectedObjInstance = value;

                OnPropertyChanged("SelectedObjectInstance");
                OnPropertyChanged("IsObjInstanceEditorVisible");
            }
        }

        public LineSegment3DInfo SelectedLineSegment
        {
            get { return _selectedLineSegment; }
            set
            {
                _selectedLineSegment = value;

                OnPropertyChanged("SelectedLineSegment");
                OnPropertyChanged("IsLineSegmentEditorVisible");
            }
        }

        public Point3DInfo SelectedPoint
        {
            get { return _selectedPoint; }
            set
            {
                _selectedPoint = value;

                OnPropertyChanged("SelectedPoint");
                OnPropertyChanged("IsPointEditorVisible");
            }
        }

        public SimileClasses SimileClasses
        {
            get { return _simileClasses; }
        }

        public SimileEnums SimileEnums
        {
            get { return _simileEnums; }
        }

        public ObjectInstancesContainer ObjectInstancesContainer
        {
            get { return _objectInstances; }
        }

        public Point3DInfoContainer PointInfoContainer
        {
            get { return _pointContainer; }
        }

        public LineSegment3DInfoContainer SegmentInfoContainer
        {
            get { return _segmentContainer; }
        }

        /// <summary>
        /// Null until a project is saved through the dialog or loaded. When saveProject finds this
        /// set, it writes straight to the path without showing a dialog.
        /// </summary>
        public string ProjectFilePath
        {
            get { return _projectFilePath; }
        }

        /// <summary>
        /// Set only by the -of command-line option and reset to null by createNewProject and
        /// closeProject. It is also used as the starting location for the export dialogs.
        /// </summary>
        public string OutputFilePath
        {
            get { return _outputFilePath; }
        }

        public bool CanUserEditSyntax
        {
            get 
            { 
                return _canUserEditSyntax; 
            }
            set
            {
                _canUserEditSyntax = value;

                OnPropertyChanged("CanUserEditSyntax");
            }
        }

        public bool SyntaxModified
        {
            get
            {
                return _syntaxModified;
            }
            set
            {
                _syntaxModified = value;

                OnPropertyChanged("SyntaxModified");
            }
        }

        /// <summary>
        /// generateSyntax writes the backing field directly and raises this name once at the end,
        /// and saveSyntax parses the same field back into the model.
        /// </summary>
        public string SyntaxText
        {
            get
            {
                return _syntaxText;
            }
            set
            {
                _syntaxText = value;

                OnPropertyChanged("SyntaxText");
            }
        }

        /// <summary>
        /// DKFImporter reads this to complete relative configuration-file names. It stays null
        /// until loadConfigFile reads a line holding the ConfigWindow.GIFT_HOME key; if that line
        /// has no quoted value, it becomes an empty string.
        /// </summary>
        public string GiftHomePath
        {
            get { return _giftHomePath; }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so that other classes can raise notifications on this object, as DKFImporter does
        /// for SchemaViewCollection. With no subscribers it does nothing.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Button-Command Methods

        /// <summary>
        /// Only closes the main window passed to the constructor; promptToSaveCurrentProject is not
        /// called on this path.
        /// </summary>
        public void closeApplication()
        {
            this._mainWindow.Close();
        }

        /// <summary>
        /// Prompts to save only when there is a project name or some data. When nothing is open it
        /// returns No without asking. It returns Cancel when the user cancels, or when after Yes
        /// the save left no project file (a dialog was cancelled). After a save, it clears the
        /// name and path, so callers see No.
        /// </summary>
        public MessageBoxResult promptToSaveCurrentProject()
        {
            // The prompt appears when a project name is set or when any rules, classes or enums
            // exist. Object instances, points and segments on their own do not trigger it.
            if (_projectName != null || _rules.Count > 0 || _simileClasses.ClassObjects.Count() > 0 || _simileEnums.Enums.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show("Would you like to save the current project?", "Save Project", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes) // save project
                {
                    // saveProject may show dialogs. If the user cancels them, or the chosen name
                    // is refused, _projectFilePath stays null, and that null is the only way this
                    // method can tell that the save did not happen.
                    this.saveProject();
                    if (_projectFilePath == null)
                        return MessageBoxResult.Cancel;
                    // Clearing the name and path after a save means the caller goes on as if no
                    // project were open.
                    this.ProjectName = null;
                    _projectFilePath = null;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return result;
                }
            }

            return MessageBoxResult.No;
        }

        public void createNewProject() // make sure user doesn't lose last project
        {
            // Cancel leaves the current project as it is. Yes (after a save) and No both go on to
            // the new-project dialog.
            MessageBoxResult result = promptToSaveCurrentProject();

            if (result == MessageBoxResult.Cancel)
                return;

            // The dialog receives this view model. Afterwards the method reads only _projectName
            // to decide whether a new project was started.
            NewProjectWindow newProjectDialog = new NewProjectWindow(this);
            newProjectDialog.Owner = this._mainWindow;

            newProjectDialog.ShowDialog();

            // Title, paths and data are reset only when _projectName is non-empty after the dialog
            // closes.
            if (_projectName != null && _projectName.Count() > 0)
            {
                this._mainWindow.Title = "Simile Workbench - " + _projectName;

                // Selections are cleared before the data, so no editor is left bound to an object
                // that is about to be removed.
                this.clearSelectedObjects();
                _outputFilePath = null;
                _projectFilePath = null;

                this.clearAllData();

                SyntaxText = null;
            }
        }

        public void closeProject()
        {
            // Unlike createNewProject, this clears everything after any answer except Cancel, No
            // included, and resets the title to the bare application name.
            MessageBoxResult result = promptToSaveCurrentProject();

            if (result != MessageBoxResult.Cancel)
            {
                this._mainWindow.Title = "Simile Workbench";

                this.clearSelectedObjects();
                _outputFilePath = null;
                _projectFilePath = null;

                this.clearAllData();

                SyntaxText = null;
            }
        }

        public void saveProject()
        {
            // With no project name, the new-project dialog runs first. A null or empty name after
            // it ends the save without writing anything.
            if (this._projectName == null)
            {
                NewProjectWindow dialog = new NewProjectWindow(this);

                dialog.Owner = this._mainWindow;

                dialog.ShowDialog();

                if (this._projectName == null || this._projectName.Length == 0)
                    return;
            }

            // The dialog is built before the path check but is shown only when no project file
            // path exists yet.
            Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
            saveDialog.Filter = "IXS File (*.ixs)|*.ixs;|All files (*.*)|*.*";

            // Once a project has a file path, later saves write straight to that path. FileName is
            // set here, but the dialog is not shown on this branch.
            if (_projectFilePath != null)
            {
                saveDialog.FileName = _projectFilePath;
                // writeData writes the project file, and writeOutputFile then records its path in
                // the -of output file if one was given.
                this.writeData();
                this.writeOutputFile();
                return;
            }
            else
                saveDialog.InitialDirectory = _projectHomePath;

            saveDialog.FileName = _projectName;

            bool? result = saveDialog.ShowDialog();

            if (result == true)
            {
                // EndsWith here is case-sensitive, so only a lower-case ".ixs" ending is accepted,
                // and _projectFilePath is set only in that case.
                if ( saveDialog.FileName.EndsWith(".ixs") )
                {
                    _projectFilePath = saveDialog.FileName;
                    this.writeData();
                    this.writeOutputFile();
                }
                else
                    MessageBox.Show("Can not save file " + saveDialog.FileName + ".", "Invalid File Type");
            }
        }

        public void loadProject()
        {
            // Cancel stops the load. No, and Yes after a save, both go on to the file dialog.
            MessageBoxResult result = promptToSaveCurrentProject();

            if (result == MessageBoxResult.Cancel)
                return;

            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "IXS File (*.ixs)|*.ixs;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _projectHomePath;

            bool? success = fileDialog.ShowDialog();

            if ( success == true)
            {
                // The model is not cleared first, so the file's contents are added to whatever the
                // model already holds. Only a lower-case ".ixs" ending is accepted.
                if ( fileDialog.FileName.EndsWith(".ixs") )
                {
                    _projectFilePath = fileDialog.FileName;
                    this.readData();
                }
                else
                {
                    MessageBox.Show("Can not load file " + fileDialog.FileName + ".", "Invalid File Type");
                }
            }
        }

        /// <summary>
        /// Needs _projectFilePath to be set; both callers in saveProject set or check it before
        /// calling.
        /// </summary>
        private void writeData()
        {
            IXSExporter exporter = new IXSExporter();
            exporter.export(_projectFilePath, this);
        }

        /// <summary>
        /// Goes through importIXS, so a failed read shows that method's error box and adds nothing
        /// to the model.
        /// </summary>
        private void readData()
        {
            this.importIXS(_projectFilePath);
        }

        /// <summary>
        /// A null value means no project name, which makes saveProject open the new-project dialog.
        /// promptToSaveCurrentProject sets it back to null after a save.
        /// </summary>
        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                _projectName = value;
                OnPropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// Each editor visibility is Visible exactly when its selected object is non-null. The
        /// selection setters raise these names so that the bound panels update.
        /// </summary>
        public Visibility IsRuleEditorVisible
        {
            get
            {
                if (_selectedRule != null)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility IsEnumEditorVisible
        {
            get
            {
                if (_selectedEnum != null)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility IsClassEditorVisible
        {
            get
            {
                if (_selectedClass != null)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only for a selected rule whose IsNestedConcept is true. With nothing selected it
        /// is Collapsed.
        /// </summary>
        public Visibility ShowSuperConceptLabel
        {
            get
            {
                if (_selectedRule != null)
                {
                    if (_selectedRule.IsNestedConcept == true)
                        return Visibility.Visible;
                    return Visibility.Collapsed;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Needs the rule editor to be visible and the selected rule to hold at least one nested
        /// concept, so a concept with none hides the nested-condition form.
        /// </summary>
        public Visibility NestedConceptConditionEditingVisible
        {
            get
            {
                Visibility vis = this.IsRuleEditorVisible;
                if (vis == Visibility.Visible && this._selectedRule != null && this._selectedRule.NestedConceptsContainer.NestedConcepts.Count > 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility IsObjInstanceEditorVisible
        {
            get
            {
                if (_selectedObjInstance == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility IsLineSegmentEditorVisible
        {
            get
            {
                if (_selectedLineSegment == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility IsPointEditorVisible
        {
            get
            {
                if (_selectedPoint == null)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts at index 1, so args[0] is skipped and is expected to be the program path, as in
        /// the array that Environment.GetCommandLineArgs returns. Each .ixs or .dkf.xml argument is
        /// imported in the order given. "-of" takes the following argument as the output file and
        /// skips it, so "-of out.txt a.ixs" sets the output path and then imports a.ixs. A final
        /// "-of" with nothing after it is ignored.
        /// </summary>
        public void processCommandLine( string[] args )
        {
            int n = args.Length;
            for (int i = 1; i < n; i++)
            {
                if (args[i].EndsWith(".ixs"))
                    importIXS(args[i]);
                else if (args[i].EndsWith(".dkf.xml"))
                    importDKF(args[i]);
                else if (args[i] == "-of" && i + 1 < args.Length)
                {
                    _outputFilePath = args[i + 1];
                    i++;
                }
            }
        }

        public bool loadConfigFile()
        {
            // A ConfigWindow is created only to read NumFields, the number of settings that must
            // be filled, and is closed straight away. Each key found with a non-empty value lowers
            // the count, and the method returns true only when the count ends at exactly zero.
            // With NumFields 3 and each key set once, the count goes from 3 to 0 and the result is
            // true; a key repeated with a value lowers it again, to -1, which gives false.
            ConfigWindow dummyWindow = new ConfigWindow();
            int unfilledCount = dummyWindow.NumFields;
            dummyWindow.Close();

            System.IO.StreamReader streamReader = null;
            try
            {
                // A missing file or folder raises FileNotFoundException or
                // DirectoryNotFoundException, both IOExceptions, so they land in the catch. The
                // count then stays at NumFields, and the result is false unless NumFields is zero.
                streamReader = new System.IO.StreamReader(ConfigWindow.CONFIG_PATH);
            }
            catch (System.IO.IOException)
            {
                // The path shown is the executable's folder, cut at the last backslash of
                // Assembly.Location, joined to CONFIG_PATH.
                string curDir = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string fullPath = curDir.Substring(0, curDir.LastIndexOf("\\")) + "\\" + ConfigWindow.CONFIG_PATH;
                MessageBox.Show("Could not find config file located at:\n" + fullPath);
                streamReader = null;
            }

            if (streamReader != null)
            {
                string line = "";
                string[] comments = { "//", "/*", "*/" };
                while (!streamReader.EndOfStream)
                {
                    // Only lines that start with "//" at the very first column are skipped; an
                    // indented "//" line is processed like any other.
                    line = streamReader.ReadLine();

                    //skip if line is a comment
                    if (line.IndexOf(comments[0]) == 0)
                        continue;

                    int commentStart = 0;
                    int commentEnd = 0;

                    if (line.IndexOf(comments[1]) >= 0 && line.IndexOf(comments[2]) > line.IndexOf(comments[1]))
                    {
                        commentStart = line.IndexOf(comments[1]);
                        commentEnd = line.IndexOf(comments[2]);
                        if (commentStart > 0)
                            commentStart--;
                        line = line.Remove(commentStart, commentEnd - commentStart + 2);
                    }

                    // Keys are matched with Contains and tried in this order, so a line counts for
                    // the first key name it contains. A line containing none of them is ignored.
                    if (line.Contains(ConfigWindow.GIFT_HOME))
                    {
                        this._giftHomePath = parsePropertyLine(line);
                        if (!String.IsNullOrEmpty(this._giftHomePath))
                            unfilledCount--;
                    }
                    else if (line.Contains(ConfigWindow.GIFT_IMPORT))
                    {
                        this._giftImportPath = parsePropertyLine(line);
                        if (!String.IsNullOrEmpty(this._giftImportPath))
                            unfilledCount--;
                    }
                    else if (line.Contains(ConfigWindow.PROJ_HOME))
                    {
                        this._projectHomePath = parsePropertyLine(line);
                        if (!String.IsNullOrEmpty(this._projectHomePath))
                            unfilledCount--;
                    }
                }
                streamReader.Close();
            }

            return (unfilledCount == 0);
        }

        private string parsePropertyLine(string line)
        {
            // Returns the text between the first two double quotes, so KEY = "C:\data" gives
            // C:\data. Without two quotes it shows a message and returns an empty string, which
            // loadConfigFile does not count as filled.
            int firstQuote = line.IndexOf("\"");
            int secondQuote = line.IndexOf("\"", firstQuote + 1);
            if (firstQuote < 0 || secondQuote < 0)
            {
                MessageBox.Show("Format error on PROJ_HOME variable. Please place quotations around the path.");
                return "";
            }
            string path = line.Substring(firstQuote + 1, secondQuote - firstQuote - 1);
            return path;
        }

        public void openConfigWindow()
        {
            // The window is pre-filled with any settings that are already loaded.
            ConfigWindow configWindow = new ConfigWindow();
            if (this._projectHomePath != null)
                configWindow.ProjectHomePath = this._projectHomePath;
            if (this._giftImportPath != null)
                configWindow.GiftImportPath = this._giftImportPath;
            if (this._giftHomePath != null)
                configWindow.GiftHomePath = this._giftHomePath;
            Boolean? dialogResult = configWindow.ShowDialog();
            if (dialogResult == true)
            {
                // After OK the file is read again. While that read leaves a setting unfilled, the
                // window opens again through recursion, so only Cancel or a complete file ends the
                // loop.
                Boolean configWasSet = this.loadConfigFile();
                if (!configWasSet)
                    this.openConfigWindow();
            }
        }

        public void writeOutputFile()
        {
            // Nothing happens unless both the output path and the project path are non-empty. The
            // output file then gets one line, the project file's path, and its previous contents
            // are replaced.
            if (_outputFilePath == null || _outputFilePath.Length == 0 || _projectFilePath == null || _projectFilePath.Length == 0)
                return;

            if (_outputFilePath != null && _outputFilePath.Length > 0)
            {
                StreamWriter writer = null;
                try
                {
                    // An IOException while opening the output file ends the method without any
                    // message.
                    writer = new StreamWriter(_outputFilePath);
                }
                catch (IOException)
                {
                    return;
                }

                writer.WriteLine(_projectFilePath);

                writer.Close();
            }
        }

        public bool import()
        {
            // Yes clears the selection and the data first. With No, the imported file is added on
            // top of the existing data. The file dialog opens in either case.
            if (this._rules.Count > 0 || this._simileClasses.ClassObjects.Count > 0 || this._simileEnums.Enums.Count > 0)
            {
                // warning
                MessageBoxResult result = MessageBox.Show("Would you like to clear current data?", "Clear Data", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // clear
                    this.clearSelectedObjects();
                    this.clearAllData();
                }
            }
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "Script files (*.ixs)|*.ixs;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _projectHomePath;

            bool importedFile = false;

            // The result is true only when a file was picked and importIXS succeeded. Unlike
            // loadProject, the chosen file goes to importIXS without an extension check.
            bool? success = fileDialog.ShowDialog();
            if (success == true)
            {
                importedFile = this.importIXS(fileDialog.FileName);
            }

            return importedFile;
        }

        public bool importJSON()
        {
            // Yes clears the data here, but not the selected objects.
            if (this._rules.Count > 0 || this._simileClasses.ClassObjects.Count > 0 || this._simileEnums.Enums.Count > 0)
            {
                //warning
                MessageBoxResult result = MessageBox.Show("Would you like to clear current data?", "Clear Data", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // clear
                    this.clearAllData();
                }
            }

            bool importedFile = false;

            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "Text File (*.txt)|*.txt;|JSON File (*.json)|*.json;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _projectHomePath;

            bool? success = fileDialog.ShowDialog();
            if (success == true)
            {
                // Only names ending in ".json" or ".txt" reach the importer. Any other choice
                // returns false without a message.
                if ( fileDialog.FileName.EndsWith(".json") || fileDialog.FileName.EndsWith(".txt") )
                {
                    Importer.JSONimporter jsonImporter = new Importer.JSONimporter(this);
                    importedFile = jsonImporter.importFromFile(fileDialog.FileName);
                    if (importedFile == true)
                    {
                        //import rules
                        for (int i = 0; i < jsonImporter.ImportedRules.Count; i++)
                        {
                            this._rules.Add(jsonImporter.ImportedRules.ElementAt(i).Value);
                        }
                        //import classes
                        for (int i = 0; i < jsonImporter.ImportedClassObjects.Count; i++)
                        {
                            for ( int j = 0; j < jsonImporter.ImportedClassObjects.ElementAt(i).Value.ClassMembers.Count; j++)
                            {
                                var curClassObj = jsonImporter.ImportedClassObjects.ElementAt(i);
                                var curClassMemb = curClassObj.Value.ClassMembers.ElementAt(j);
                                var par = curClassMemb.Parent.ToString();
                                Console.WriteLine();
                            }
                            // Classes added here get no "nearest<ClassName>" condition function,
                            // unlike those added by addImportedDataToViewModel and addNewClass.
                            this._simileClasses.ClassObjects.Add(jsonImporter.ImportedClassObjects.ElementAt(i).Value);
                        }
                        for (int i = 0; i < jsonImporter.ImportedEnums.Count; i++)
                        {
                            this._simileEnums.Enums.Add(jsonImporter.ImportedEnums.ElementAt(i).Value);
                        }

                        // One notification after all the adds, so the schema tree refreshes once.
                        this.OnPropertyChanged("SchemaViewCollection");

                        // clearImportedData is called only after every imported item has been
                        // copied into this model.
                        jsonImporter.clearImportedData();
                    }
                    else
                    {
                        //record error;
                        MessageBox.Show("Error during GIFT Class import");
                    }
                }
            }

            return importedFile;
        }

        public bool importGift()
        {
            // errors can only ever hold the import-path key name, so the prompt appears exactly
            // when _giftImportPath is null or empty. Yes opens the settings window and then
            // returns false even if the path gets set, so the import has to be started again. No
            // also returns false.
            string errors = "";
            if (String.IsNullOrEmpty(this._giftImportPath))
                errors += ConfigWindow.GIFT_IMPORT + '\n';
            if ( !string.IsNullOrEmpty(errors) )
            {
                MessageBoxResult result = MessageBox.Show("Configuration Settings:\n" + errors+" Not Set For Gift Import\n Set Now?", "Set Config", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    this.openConfigWindow();
                    return false;
                }
                else if (String.IsNullOrEmpty(this._giftImportPath))
                {
                    return false;
                }
            }
            
            if (this._rules.Count > 0 || this._simileClasses.ClassObjects.Count > 0 || this._simileEnums.Enums.Count > 0)
            {
                // warning
                MessageBoxResult result = MessageBox.Show("Would you like to clear current data?", "Clear Data", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // clear
                    this.clearAllData();
                }
            }

            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "Text File (*.txt)|*.txt;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = this._giftImportPath;

            // The import script runs with only the configured import path. Its results are copied
            // in the same way as in importJSON, again without adding any "nearest" functions.
            Importer.GiftImporter giftImporter = new Importer.GiftImporter(this);
            giftImporter.GiftImportPath = this._giftImportPath;

            bool importedFile = false;

            importedFile = giftImporter.runImportScript();

            if (importedFile == true)
            {
                for (int i = 0; i < giftImporter.ImportedRules.Count; i++)
                {
                    this._rules.Add(giftImporter.ImportedRules.ElementAt(i).Value);
                }
                for (int i = 0; i < giftImporter.ImportedClassObjects.Count; i++)
                {
                    for (int j = 0; j < giftImporter.ImportedClassObjects.ElementAt(i).Value.ClassMembers.Count; j++)
                    {
                        var curClassObj = giftImporter.ImportedClassObjects.ElementAt(i);
                        var curClassMemb = curClassObj.Value.ClassMembers.ElementAt(j);
                        var par = curClassMemb.Parent.ToString();
                        Console.WriteLine();
                    }
                    this._simileClasses.ClassObjects.Add(giftImporter.ImportedClassObjects.ElementAt(i).Value);
                }
                for (int i = 0; i < giftImporter.ImportedEnums.Count; i++)
                {
                    this._simileEnums.Enums.Add(giftImporter.ImportedEnums.ElementAt(i).Value);
                }

                this.OnPropertyChanged("SchemaViewCollection");

                giftImporter.clearImportedData();
            }
            else
            {
                //record error;
                MessageBox.Show("Error during GIFT Class import");
            }
            

            return importedFile;
        }

        private bool importIXS(string filename)
        {
            bool importedFile = true;
            // Private; readData, import and processCommandLine all load IXS files through this
            // method. Only a successful read changes the model, and a failure shows the file name
            // in the error box.
            IXSImporter ixsImporter = new IXSImporter(this);
            importedFile = ixsImporter.importFromFile(filename);

            if (importedFile == true)
            {
                addImportedDataToViewModel(ref ixsImporter);
            }
            else
            {
                MessageBox.Show("Error loading file: " + filename, "Import Error");
            }
            return importedFile;
        }

        public void addImportedDataToViewModel( ref IXSImporter importer )
        {
            // Copies the importer's results into the model in a fixed order. For each imported
            // class it also appends a "nearest<ClassName>" function flagged as returning an
            // object, which keeps the two function lists aligned. The method is public because
            // DKFImporter calls it after each configuration file it imports.
            for (int i = 0; i < importer.ImportedRules.Count; i++)
            {
                this._rules.Add(importer.ImportedRules.ElementAt(i).Value);
            }
            for (int i = 0; i < importer.ImportedClassObjects.Count; i++)
            {
                this._simileClasses.ClassObjects.Add(importer.ImportedClassObjects.ElementAt(i).Value);
                this._conditionFunctions.Add("nearest" + importer.ImportedClassObjects.ElementAt(i).Value.ClassName);
                this._conditionFunctionReturnsObject.Add(true);
            }
            for (int i = 0; i < importer.ImportedEnums.Count; i++)
            {
                this._simileEnums.Enums.Add(importer.ImportedEnums.ElementAt(i).Value);
            }
            for (int i = 0; i < importer.ImportedObjectInstances.Count; i++)
            {
                this._objectInstances.Objects.Add(importer.ImportedObjectInstances.ElementAt(i));
            }
            for (int i = 0; i < importer.ImportedPointInfo.Count; i++)
            {
                this._pointContainer.PointData.Add(importer.ImportedPointInfo[i]);
            }
            for (int i = 0; i < importer.ImportedSegmentInfo.Count; i++)
            {
                this._segmentContainer.Segments.Add(importer.ImportedSegmentInfo[i]);
            }

            // Raised once after all the collections have been filled, so the schema tree refreshes
            // a single time.
            this.OnPropertyChanged("SchemaViewCollection");

            importer.clearImportedData();
        }

        public void importDKF(string filePath)
        {
            // Only paths ending in ".dkf.xml" are accepted. DKFImporter changes the model while it
            // reads, so after a failure the message appears but whatever it already added remains.
            if (filePath.EndsWith(".dkf.xml"))
            {
                DKFImporter importer = new Importer.DKFImporter(this);
                bool importedFile = importer.importDKF(filePath);

                if (importedFile == false)
                {
                    MessageBox.Show("Error loading file: " + filePath);
                    return;
                }
                else
                {
                    return;
                }
            }
            else
            {
                MessageBox.Show("The selected file: " + filePath + " is not a valid DKF file.");
            }
        }

        /// <summary>
        /// Shows an open dialog and passes the chosen file to the string overload, which checks the
        /// extension.
        /// </summary>
        public void importDKF()
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "DKF File (*.dkf.xml)|*.dkf.xml;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _projectHomePath;

            Nullable<bool> success = fileDialog.ShowDialog();
            if (success == true)
            {
                this.importDKF(fileDialog.FileName);
            }
        }

        public void exportDKF()
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            fileDialog.Filter = "DKF File (*.dkf.xml)|*.dkf.xml;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _outputFilePath;

            Nullable<bool> success = fileDialog.ShowDialog();
            if (success == true)
            {
                // Writes two files: first the IXS project text, with ".dkf.xml" replaced by ".ixs"
                // in the chosen name, then the DKF file itself. For example, C:\out\lesson.dkf.xml
                // also produces C:\out\lesson.ixs.
                if (fileDialog.FileName.EndsWith(".dkf.xml"))
                {
                    IXSExporter exporterIXS = new IXSExporter();
                    string ixsFileName = fileDialog.FileName;
                    ixsFileName = ixsFileName.Replace(".dkf.xml", ".ixs");
                    exporterIXS.export(ixsFileName, this);

                    DKFExporter dkfExporter = new DKFExporter(this);
                    dkfExporter.export(fileDialog.FileName);
                    return;
                }
                else
                {
                    MessageBox.Show("The selected file: " + fileDialog.FileName + " is not a valid DKF file.");
                }

                
            }
        }

        public void exportJSON()
        {
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
            fileDialog.Filter = "JSON File (*.json)|*.json;|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _outputFilePath;

            Nullable<bool> success = fileDialog.ShowDialog();
            if (success == true)
            {
                // The classes, enums and rules are all passed by ref, but JSONExporter writes only
                // the class array, one JSON object per class holding its name and member types.
                if (fileDialog.FileName.EndsWith(".json"))
                {
                    JSONExporter exporterJSON = new JSONExporter();
                    string jsonFileName = fileDialog.FileName;
                    exporterJSON.export( jsonFileName, ref _simileClasses, ref _simileEnums, ref _rules );
                    return;
                }
                else
                {
                    MessageBox.Show("The selected file: " + fileDialog.FileName + " is not a valid JSON file.");
                }
            }
        }

        private Rule getRuleFromTreeviewItem(object item)
        {
            // Walks up from a tree item to its rule. Condition and Tactic move to their Parent and
            // the loop runs again, while the container types give their Parent rule directly. A
            // string is taken as a nested concept's name and searched among the nested concepts of
            // every top-level rule. Any other type, including a null Parent, ends the loop with
            // null, and so does a string that matches no nested concept.
            Rule thisRule = null;

            while (thisRule == null)
            {
                if (item is Condition)
                    item = (item as Condition).Parent;
                else if (item is Tactic)
                    item = (item as Tactic).Parent;
                else if (item is RuleTactics)
                    thisRule = (item as RuleTactics).Parent;
                else if (item is RuleCondition)
                    thisRule = (item as RuleCondition).Parent;
                else if (item is ConditionsContainer)
                    thisRule = (item as ConditionsContainer).Parent;
                else if (item is NestedConceptContainer)
                    thisRule = (item as NestedConceptContainer).Parent;
                else if (item is String)
                {
                    String ruleName = (String)item;
                    bool found = false;
                    for (int i = 0; i < this._rules.Count && !found; i++)
                    {
                        for (int j = 0; j < this._rules[i].NestedConceptsContainer.NestedConcepts.Count; j++)
                        {
                            if (this._rules[i].NestedConceptsContainer.NestedConcepts[j].RuleName == ruleName)
                            {
                                thisRule = this._rules[i].NestedConceptsContainer.NestedConcepts[j];
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found == false)
                        return null;
                }
                else break;
            }

            return thisRule;
        }

        public void updateSelectedObject(object selectedItem)
        {
            // All six selections are cleared first, so afterwards at most one is non-null and at
            // most one editor is visible. A null item leaves everything cleared, which is what
            // clearSelectedObjects relies on. An item of any other type also leaves everything
            // cleared.
            this.SelectedRule = null;
            this.SelectedEnum = null;
            this.SelectedClassObject = null;
            this.SelectedLineSegment = null;
            this.SelectedObjectInstance = null;
            this.SelectedPoint = null;

            if (selectedItem == null)
                return;

            if (selectedItem is Rule)
                this.SelectedRule = (selectedItem as Rule);
            else if (selectedItem is ClassObject)
                this.SelectedClassObject = (selectedItem as ClassObject);
            else if (selectedItem is Enum)
                this.SelectedEnum = (selectedItem as Enum);
            else if (selectedItem is LineSegment3DInfo)
                this.SelectedLineSegment = (selectedItem as LineSegment3DInfo);
            else if (selectedItem is Point3DInfo)
                this.SelectedPoint = (selectedItem as Point3DInfo);
            else if (selectedItem is ObjectInstance)
                this.SelectedObjectInstance = (selectedItem as ObjectInstance);
        }

        public void conceptTreeviewItemSelected(object selectedItem)
        {
            // A null item, or one for which no rule can be found, leaves the current selection as
            // it is.
            Rule rule = selectedItem as Rule;

            if (selectedItem != null)
            {
                if (rule == null)
                {
                    rule = getRuleFromTreeviewItem(selectedItem);
                }
                if (rule != null)
                {
                    // Reselecting happens only when the concept changes, so two concepts with the
                    // same name still switch the editor.
                    if (this._selectedRule != rule)
                    {
                        updateSelectedObject(rule);
                    }
                }
            }
        }

        public void schemaTreeviewItemSelected(object selectedItem)
        {
            // Clicking a root container changes nothing. A class or enum member selects its
            // parent, and instances, points and segments select themselves. Any other type, such
            // as the point or segment container root, also changes nothing.
            if (selectedItem is SimileClasses || selectedItem is SimileEnums || selectedItem is ObjectInstancesContainer)
                return;

            Enum enm = selectedItem as Enum;
            if (enm == null)
            {
                ClassObject classObj = selectedItem as ClassObject;
                if (classObj == null)
                {
                    if (selectedItem is ClassObjectMember)
                        updateSelectedObject((selectedItem as ClassObjectMember).Parent);
                    else if (selectedItem is EnumMember)
                        updateSelectedObject((selectedItem as EnumMember).Parent);
                    else if (selectedItem is ObjectInstance)
                        updateSelectedObject(selectedItem);
                    else if (selectedItem is Point3DInfo)
                        updateSelectedObject(selectedItem);
                    else if (selectedItem is LineSegment3DInfo)
                        updateSelectedObject(selectedItem);
                }
                else
                {
                    updateSelectedObject(classObj);
                }
            }
            else
            {
                updateSelectedObject(enm);
            }
        }

        public void updateClassTypes(bool enumDeleted, string oldEnumName, string newEnumName)
        {
            // Keeps class member types in step with enums. After a deletion, members of the old
            // type get an empty type; after a rename they move to the new name, so a member of
            // type Color becomes Shade when Color is renamed to Shade. Only exact, case-sensitive
            // matches are changed.
            for (int i = 0; i < this._simileClasses.ClassObjects.Count; i++)
            {
                ClassObject currentClass = this._simileClasses.ClassObjects[i];
                for (int j = 0; j < currentClass.ClassMembers.Count; j++)
                {
                    ClassObjectMember currentMem = currentClass.ClassMembers[j];
                    if (enumDeleted)
                    {
                        if (currentMem.MemberType == oldEnumName)
                            currentMem.MemberType = "";
                    }
                    else
                    {
                        if (currentMem.MemberType == oldEnumName)
                            currentMem.MemberType = newEnumName;
                    }
                }
            }
        }

        public void generateSyntax()
        {
            // Rebuilds the text from scratch in this order: points, segments, instances, then
            // enums and classes each followed by a newline, every rule, each rule's message and
            // then audio tactics, a newline, and finally the state transitions. IXSExporter writes
            // instances before points and segments and adds nested-concept statements, so the two
            // outputs are not the same text.
            this._syntaxText = "";

            this._pointContainer.writeData(ref _syntaxText);
            this._segmentContainer.writeData(ref _syntaxText);
            this._objectInstances.writeData(ref _syntaxText);

            for (int i = 0; i < this._simileEnums.Enums.Count; i++)
            {
                this._simileEnums.Enums[i].writeData(ref _syntaxText);
                this._syntaxText += '\n';
            }

            for (int i = 0; i < this._simileClasses.ClassObjects.Count; i++)
            {
                this._simileClasses.ClassObjects[i].writeData(ref _syntaxText);
                this._syntaxText += '\n';
            }

            for (int i = 0; i < this._rules.Count; i++)
            {
                this._rules[i].writeData(ref _syntaxText);
            }

            for (int i = 0; i < this._rules.Count; i++)
            {
                if (this._rules[i].RuleTactics.MessageTacticsCollection.Count > 0)
                {
                    foreach (Tactic tactic in this._rules[i].RuleTactics.MessageTacticsCollection)
                    {
                        tactic.writeData(ref _syntaxText, _rules[i].RuleName);
                    }
                }
                if (this._rules[i].RuleTactics.AudioTacticsCollection.Count > 0)
                {
                    foreach (Tactic tactic in this._rules[i].RuleTactics.AudioTacticsCollection)
                    {
                        tactic.writeData(ref _syntaxText, _rules[i].RuleName);
                    }
                }
            }
            this._syntaxText += '\n';

            for (int i = 0; i < this._rules.Count; i++)
            {
                if (this._rules[i].StateTransitions.Count > 0)
                {
                    foreach (StateTransition trans in this._rules[i].StateTransitions)
                    {
                        trans.writeData(ref _syntaxText, _rules[i].RuleName);
                    }
                }
            }

            // The backing field was written directly, so this single notification is what updates
            // the bound text.
            OnPropertyChanged("SyntaxText");
        }

        /// <summary>
        /// Clears the model and removes enum names from the type list before parsing. If parsing
        /// fails, the model stays empty and the selection is cleared. The selected objects are
        /// restored by name, because the old ones have been replaced.
        /// </summary>
        public void saveSyntax()
        {
            Importer.IXSImporter importer = new Importer.IXSImporter(this);

            // Clearing the classes here leaves the "nearest<ClassName>" functions in place, and
            // the classes added back below create none, so the function list stays as it was
            // before the save.
            this._rules.Clear();
            this._simileClasses.ClassObjects.Clear();
            this._objectInstances.Objects.Clear();
            this._pointContainer.PointData.Clear();
            this._segmentContainer.Segments.Clear();
            for (int i = 0; i < this._simileEnums.Enums.Count; i++)
            {
                // Enum names are taken out of the shared member-type list before the enums are
                // cleared, because afterwards their names can no longer be reached.
                ClassObjectMember.MemberTypeDisplayStrings.Remove(this._simileEnums.Enums[i].EnumName);
            }
            this._simileEnums.Enums.Clear();

            Boolean imported = importer.importFromString(ref _syntaxText);

            if (imported)
            {
                // ImportedObjectInstances, ImportedPointInfo and ImportedSegmentInfo are indexed
                // directly, while rules, classes and enums are read as key/value pairs through
                // ElementAt(i).Value.
                for (int i = 0; i < importer.ImportedObjectInstances.Count; i++)
                {
                    this._objectInstances.Objects.Add(importer.ImportedObjectInstances[i]);
                }
                for (int i = 0; i < importer.ImportedRules.Count; i++)
                {
                    this._rules.Add(importer.ImportedRules.ElementAt(i).Value);
                }
                for (int i = 0; i < importer.ImportedClassObjects.Count; i++)
                {
                    this._simileClasses.ClassObjects.Add(importer.ImportedClassObjects.ElementAt(i).Value);
                }
                for (int i = 0; i < importer.ImportedEnums.Count; i++)
                {
                    this._simileEnums.Enums.Add(importer.ImportedEnums.ElementAt(i).Value);
                }
                for (int i = 0; i < importer.ImportedPointInfo.Count; i++)
                {
                    this._pointContainer.PointData.Add(importer.ImportedPointInfo[i]);
                }
                for (int i = 0; i < importer.ImportedSegmentInfo.Count; i++)
                {
                    this._segmentContainer.Segments.Add(importer.ImportedSegmentInfo[i]);
                }

                this.OnPropertyChanged("SchemaViewCollection");

                importer.clearImportedData();

                // The class is matched on ClassName only, and the first match wins. When no new
                // class has that name, the selection is cleared.
                if (this._selectedClass != null)
                {
                    bool found = false;
                    for (int i = 0; i < this._simileClasses.ClassObjects.Count; i++)
                    {
                        if (this._simileClasses.ClassObjects[i].ClassName == this._selectedClass.ClassName)
                        {
                            this.SelectedClassObject = this._simileClasses.ClassObjects[i];
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        this.SelectedClassObject = null;
                }
                // The other selections are restored by name too; one whose name is gone is cleared.
                if (this._selectedRule != null)
                    this.SelectedRule = this._rules.FirstOrDefault(rule => rule.RuleName == this._selectedRule.RuleName);
                if (this._selectedEnum != null)
                    this.SelectedEnum = this._simileEnums.Enums.FirstOrDefault(enm => enm.EnumName == this._selectedEnum.EnumName);
                if (this._selectedObjInstance != null)
                    this.SelectedObjectInstance = this._objectInstances.Objects.FirstOrDefault(instance => instance.ObjectName == this._selectedObjInstance.ObjectName);
                if (this._selectedPoint != null)
                    this.SelectedPoint = this._pointContainer.PointData.FirstOrDefault(point => point.PointName == this._selectedPoint.PointName);
                if (this._selectedLineSegment != null)
                    this.SelectedLineSegment = this._segmentContainer.Segments.FirstOrDefault(segment => segment.SegmentName == this._selectedLineSegment.SegmentName);
            }
            else
            {
                MessageBox.Show("Syntax error detected during save.", "Syntax Error");
                // The model is empty now, so nothing stays selected.
                this.clearSelectedObjects();
            }
        }

        /// <summary>
        /// When the left argument names a known enum (e.g. Color.Red), this quotes the value and
        /// changes the == and != operators into their string-compare forms.
        /// </summary>
        private void formatEnumArgument(ref string enumArg, ref string valueArg, ref int argOperator)
        {
            // The enum name is the text before the first dot, so "Color.Red" gives "Color". Only
            // an exact, case-sensitive match with an existing enum changes anything.
            if (enumArg.Contains('.'))
            {
                string enumName = enumArg.Substring(0, enumArg.IndexOf('.'));
                for (int i = 0; i < this._simileEnums.Enums.Count; i++)
                {
                    if (enumName == this._simileEnums.Enums[i].EnumName)
                    {
                        // An empty valueArg, the text field of a function argument, is left
                        // as it is; the function text replaces it afterwards.
                        if (valueArg.Length > 0 && valueArg[0] != '\"')
                        {
                            // Quotes are added only where they are missing, so Red becomes "Red",
                            // and a value that is already quoted stays the same.
                            valueArg = valueArg.Insert(0, "\"");
                        }
                        if (valueArg.Length > 0 && valueArg[valueArg.Length - 1] != '\"')
                        {
                            valueArg += '\"';
                        }
                        // Only the equality and inequality operators have string forms here; any
                        // other operator is left unchanged.
                        if ( argOperator == (int)OPERATORS.EQUAL_TO )
                            argOperator = (int)OPERATORS.STR_EQUAL_TO;
                        if (argOperator == (int)OPERATORS.NOT_EQUAL_TO)
                            argOperator = (int)OPERATORS.STR_NOT_EQUAL_TO;

                    }
                }
            }
        }

        public void addNewCondition()
        {
            // Without a selected rule nothing is checked; the user only sees this message.
            if (_selectedRule == null)
            {
                MessageBox.Show("Please select a rule before adding a new condition.");
                return;
            }

            // arg becomes true as soon as any check fails, and warnings collects one line per
            // failed check, so every problem is reported in a single message.
            bool arg = false;
            string warnings = "Could not add new condition because:\n";

            if ( _isLeftHandArgFunction )
            {
                if ( String.IsNullOrEmpty(_leftHandFunction) )
                {
                    arg = true;
                    warnings += "No function selected for left hand argument.\n";
                }
                else
                {
                    for (int i = 0; i < this._conditionFunctions.Count; i++)
                    {
                        // A function flagged as returning an object needs a return member, so
                        // "nearestTarget" with an empty return member fails here while
                        // "distanceToNearestSegment" does not.
                        if (this._leftHandFunction == this._conditionFunctions[i] && this._conditionFunctionReturnsObject[i] == true && this._leftHandReturnMember == "")
                        {
                            arg = true;
                            warnings += "Please specify which data member to use on return object.\n";
                            break;
                        }
                    }
                }
                // Each of the three coordinates must be non-empty; their contents are not checked
                // any further.
                if ( _leftHandXParam.Length == 0 )
                {
                    arg = true;
                    warnings += "X Parameter not set for left hand argument.\n";
                }
                if ( _leftHandYParam.Length == 0)
                {
                    arg = true;
                    warnings += "Y Parameter not set for left hand argument.\n";
                }
                if ( _leftHandZParam.Length == 0)
                {
                    arg = true;
                    warnings += "Z Parameter not set for left hand argument.\n";
                }
            }
            else if (_newLeftHandArg.Count() == 0)
            {
                arg = true;
                warnings += "Left Hand Argument is blank.\n";
            }

            if ( _isRightHandArgFunction )
            {
                if ( String.IsNullOrEmpty(_rightHandFunction) )
                {
                    arg = true;
                    warnings += "No function selected for right hand argument.\n";
                }
                else
                {
                    for (int i = 0; i < this._conditionFunctions.Count; i++)
                    {
                        if (this._rightHandFunction == this._conditionFunctions[i] && this._conditionFunctionReturnsObject[i] == true && this._rightHandReturnMember == "")
                        {
                            arg = true;
                            warnings += "Please specify which data member to use on return object.\n";
                            break;
                        }
                    }
                }
                if ( _rightHandXParam.Length == 0 )
                {
                    arg = true;
                    warnings += "X Parameter not set for right hand argument.\n";
                }
                if ( _rightHandYParam.Length == 0)
                {
                    arg = true;
                    warnings += "Y Parameter not set for right hand argument.\n";
                }
                if ( _rightHandZParam.Length == 0)
                {
                    arg = true;
                    warnings += "Z Parameter not set for right hand argument.\n";
                }
            }
            else if (_newRightHandArg.Count() == 0)
            {
                arg = true;
                warnings += "Right Hand Argument is blank.\n";
            }

            // Both operator checks compare against positions in the OPERATORS enum, so reordering
            // that enum changes which choices count as set.
            if (_newArgOperator < (int)OPERATORS.AND)
            {
                arg = true;
                warnings += "Argument Operator not set.\n";
            }
            if (_newConditionOperator < (int)OPERATORS.NONE)
            {
                arg = true;
                warnings += "Conditional Operator not set.\n";
            }

            // _newConditionLevel starts as "At Expectation", so this check fails only after the
            // form has been set to an empty level.
            if (_newConditionLevel.Count() == 0)
            {
                arg = true;
                warnings += "Condition Level is not set.\n";
            }

            if (!arg)
            {
                // The enum form changes the operator of this condition only, not the form's.
                int argOperator = this._newArgOperator;
                // A function side is replaced by a quoted call string. For function f with X=1,
                // Y=2, Z=3 and no return member the text is function: f( 1, 2, 3 ), and with
                // member m it is function: f(( 1, 2, 3 )::m, both inside double quotes. The
                // function fields are then reset through their setters so that the form clears.
                if ( _isLeftHandArgFunction )
                {
                    if (this._leftHandReturnMember == "")
                        this._newLeftHandArg = string.Format("\"function: {0}( {1}, {2}, {3} )\"", this._leftHandFunction, this._leftHandXParam, this._leftHandYParam, this._leftHandZParam);
                    else
                        this._newLeftHandArg = string.Format("\"function: {0}(( {1}, {2}, {3} )::{4}\"", this._leftHandFunction, this._leftHandXParam, this._leftHandYParam, this._leftHandZParam, this._leftHandReturnMember );
                    this.LeftHandFunction = "";
                    this.LeftHandXParam = "";
                    this.LeftHandYParam = "";
                    this.LeftHandZParam = "";
                    this.LeftHandReturnMember = "";
                }
                else
                {
                    // A plain left side may name an enum value, in which case the right side is
                    // quoted and the operator becomes a string compare. The call for the right
                    // side passes the two sides in the other order, so an enum on either side is
                    // handled.
                    this.formatEnumArgument(ref this._newLeftHandArg, ref this._newRightHandArg, ref argOperator);
                }

                if ( _isRightHandArgFunction )
                {
                    if ( this._rightHandReturnMember == "" )
                        this._newRightHandArg = string.Format("\"function: {0}( {1}, {2}, {3} )\"", this._rightHandFunction, this._rightHandXParam, this._rightHandYParam, this._rightHandZParam);
                    else
                        this._newRightHandArg = string.Format("\"function: {0}(( {1}, {2}, {3} )::{4}\"", this._rightHandFunction, this._rightHandXParam, this._rightHandYParam, this._rightHandZParam, this._rightHandReturnMember );
                    this.RightHandFunction = "";
                    this.RightHandXParam = "";
                    this.RightHandYParam = "";
                    this.RightHandZParam = "";
                    this.RightHandReturnMember = "";
                }
                else
                {
                    this.formatEnumArgument(ref this._newRightHandArg, ref this._newLeftHandArg, ref argOperator);
                }

                // Only these three level strings add a condition to the selected rule.
                if ( this._newConditionLevel == "At Expectation" )
                {
                    _selectedRule.addAtExpectationCondition( argOperator, this._newConditionOperator, this._newLeftHandArg, this._newRightHandArg );
                }
                else if ( this._newConditionLevel == "Above Expectation" )
                {
                    _selectedRule.addAboveExpectationCondition( argOperator, this._newConditionOperator, this._newLeftHandArg, this._newRightHandArg );
                }
                else if ( this._newConditionLevel == "Below Expectation" )
                {
                    _selectedRule.addBelowExpectationCondition( argOperator, this._newConditionOperator, this._newLeftHandArg, this._newRightHandArg );
                }

                // The plain argument fields are cleared only on success. The operators and the
                // level keep their values for the next condition.
                this.NewLeftHandArgument = "";
                this.NewRightHandArgument = "";
                return; // success
            }

            MessageBox.Show(warnings);
        }

        /// <summary>
        /// Switching between a function and a plain argument raises both editor-visibility names,
        /// so exactly one of the two left-hand editors is shown.
        /// </summary>
        public bool IsLeftHandArgFunction
        {
            get
            {
                return this._isLeftHandArgFunction;
            }
            set
            {
                this._isLeftHandArgFunction = value;
                this.OnPropertyChanged("LeftHandFunctionEditorVisible");
                this.OnPropertyChanged("LeftHandArgEditorVisible");
            }
        }

        /// <summary>
        /// Same as the left side: both right-hand editor visibilities are raised on every change.
        /// </summary>
        public bool IsRightHandArgFunction
        {
            get
            {
                return this._isRightHandArgFunction;
            }
            set
            {
                this._isRightHandArgFunction = value;
                this.OnPropertyChanged("RightHandFunctionEditorVisible");
                this.OnPropertyChanged("RightHandArgEditorVisible");
            }
        }

        /// <summary>
        /// Looks the chosen function up in the parallel lists. Only a known function flagged as
        /// returning an object shows the return-member field, and an empty or unknown name hides
        /// it. The LeftHandFunction setter raises this name.
        /// </summary>
        public Visibility LeftHandFunctionReturnVisible
        {
            get
            {
                if (this._leftHandFunction.Length == 0)
                    return Visibility.Collapsed;

                for (int i = 0; i < this._conditionFunctions.Count; i++)
                {
                    if (this._leftHandFunction == this._conditionFunctions[i])
                    {
                        if (this._conditionFunctionReturnsObject[i])
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same lookup as LeftHandFunctionReturnVisible, using the right-hand function; the
        /// RightHandFunction setter raises this name.
        /// </summary>
        public Visibility RightHandFunctionReturnVisible
        {
            get
            {
                if (this._rightHandFunction.Length == 0)
                    return Visibility.Collapsed;

                for (int i = 0; i < this._conditionFunctions.Count; i++)
                {
                    if (this._rightHandFunction == this._conditionFunctions[i])
                    {
                        if (this._conditionFunctionReturnsObject[i])
                            return Visibility.Visible;
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// LeftHandFunctionEditorVisible and LeftHandArgEditorVisible are always opposite, both
        /// driven by _isLeftHandArgFunction, and the right-hand pair works the same way.
        /// </summary>
        public Visibility LeftHandFunctionEditorVisible
        {
            get
            {
                if (this._isLeftHandArgFunction)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility RightHandFunctionEditorVisible
        {
            get
            {
                if (this._isRightHandArgFunction)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility LeftHandArgEditorVisible
        {
            get
            {
                if (!this._isLeftHandArgFunction)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public Visibility RightHandArgEditorVisible
        {
            get
            {
                if (!this._isRightHandArgFunction)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Setting the function also raises LeftHandFunctionReturnVisible, because whether the
        /// return-member field shows depends on which function is chosen.
        /// </summary>
        public string LeftHandFunction
        {
            get
            {
                return _leftHandFunction;
            }
            set
            {
                _leftHandFunction = value;

                OnPropertyChanged("LeftHandFunction");
                OnPropertyChanged("LeftHandFunctionReturnVisible");
            }
        }

        public string RightHandFunction
        {
            get
            {
                return _rightHandFunction;
            }
            set
            {
                _rightHandFunction = value;

                OnPropertyChanged("RightHandFunction");
                OnPropertyChanged("RightHandFunctionReturnVisible");
            }
        }

        public string LeftHandXParam
        {
            get
            {
                return _leftHandXParam;
            }
            set
            {
                _leftHandXParam = value;

                OnPropertyChanged("LeftHandXParam");
            }
        }
        public string LeftHandYParam
        {
            get
            {
                return _leftHandYParam;
            }
            set
            {
                _leftHandYParam = value;

                OnPropertyChanged("LeftHandYParam");
            }
        }
        public string LeftHandZParam
        {
            get
            {
                return _leftHandZParam;
            }
            set
            {
                _leftHandZParam = value;

                OnPropertyChanged("LeftHandZParam");
            }
        }
        public string LeftHandReturnMember
        {
            get
            {
                return _leftHandReturnMember;
            }
            set
            {
                _leftHandReturnMember = value;

                OnPropertyChanged("LeftHandReturnMember");
            }
        }
        public string RightHandXParam
        {
            get
            {
                return _rightHandXParam;
            }
            set
            {
                _rightHandXParam = value;

                OnPropertyChanged("RightHandXParam");
            }
        }
        public string RightHandYParam
        {
            get
            {
                return _rightHandYParam;
            }
            set
            {
                _rightHandYParam = value;

                OnPropertyChanged("RightHandYParam");
            }
        }
        public string RightHandZParam
        {
            get
            {
                return _rightHandZParam;
            }
            set
            {
                _rightHandZParam = value;

                OnPropertyChanged("RightHandZParam");
            }
        }
        public string RightHandReturnMember
        {
            get
            {
                return _rightHandReturnMember;
            }
            set
            {
                _rightHandReturnMember = value;

                OnPropertyChanged("RightHandReturnMember");
            }
        }

        /// <summary>
        /// The form binds to the operator's display string, while addNewCondition uses the integer
        /// code; Rule does the conversion both ways.
        /// </summary>
        public string NewArgumentOperator
        {
            get
            {
                return Rule.getOperatorStringFromCode(_newArgOperator);
            }
            set
            {
                _newArgOperator = Rule.getOperatorCodeFromString(value);

                OnPropertyChanged("NewArgumentOperator");
            }
        }

        public string NewConditionOperator
        {
            get
            {
                return Rule.getOperatorStringFromCode(_newConditionOperator);
            }
            set
            {
                _newConditionOperator = Rule.getOperatorCodeFromString(value);

                OnPropertyChanged("NewConditionOperator");
            }
        }

        public string NewLeftHandArgument
        {
            get
            {
                return _newLeftHandArg;
            }
            set
            {
                _newLeftHandArg = value;

                OnPropertyChanged("NewLeftHandArgument");
            }
        }

        public string NewRightHandArgument
        {
            get
            {
                return _newRightHandArg;
            }
            set
            {
                _newRightHandArg = value;

                OnPropertyChanged("NewRightHandArgument");
            }
        }

        public string NewConditionLevel
        {
            get
            {
                return _newConditionLevel;
            }
            set
            {
                _newConditionLevel = value;

                OnPropertyChanged("NewConditionLevel");
            }
        }

        /// <summary>
        /// These option lists come from static members of Condition, RuleCondition and
        /// ClassObjectMember, so they are shared rather than held per view model.
        /// </summary>
        public List<string> OperatorDisplayStrings
        {
            get { return Condition.OperatorDisplayStrings; }
        }

        public List<string> ConditionalOperatorDisplayStrings
        {
            get { return Condition.ConditionalOperatorDisplayStrings; }
        }

        public List<string> ConditionExpectationLevels
        {
            get { return RuleCondition.ConditionExpectationLevels; }
        }

        /// <summary>
        /// Index-aligned with ConditionFunctionReturnsObject; the form and the checks in
        /// addNewCondition read both by the same index.
        /// </summary>
        public ObservableCollection<string> ConditionFunctions
        {
            get
            {
                return this._conditionFunctions;
            }
        }

        public List<bool> ConditionFunctionReturnsObject
        {
            get
            {
                return this._conditionFunctionReturnsObject;
            }
        }

        public String NewNestedConceptName
        {
            get
            {
                return this._nestedConceptName;
            }
            set
            {
                this._nestedConceptName = value;
                OnPropertyChanged("NewNestedConceptName");
            }
        }

        public String NewNestedConceptConditionLevel
        {
            get
            {
                return this._nestedConceptConditionLevel;
            }
            set
            {
                this._nestedConceptConditionLevel = value;
                OnPropertyChanged("NewNestedConceptConditionLevel");
            }
        }

        public String NewNestedConceptConditionalOperator
        {
            get
            {
                return this._nestedConceptConditionalOperator;
            }
            set
            {
                this._nestedConceptConditionalOperator = value;
                OnPropertyChanged("NewNestedConceptConditionalOperator");
            }
        }

        public String SuperConceptConditionLevel
        {
            get
            {
                return this._superConceptConditionLevel;
            }
            set
            {
                this._superConceptConditionLevel = value;
                OnPropertyChanged("SuperConceptConditionLevel");
            }
        }

        public List<String> NestedConceptArgumentOperators
        {
            get
            {
                return this._nestedConceptArgumentOperators;
            }
        }

        /// <summary>
        /// Adds the nested concept as a condition with operator == at the chosen level of the
        /// super concept. The nested concept's name is the left argument and its level is the right
        /// argument. It needs a selected concept.
        /// </summary>
        public void addNestedConceptCondition()
        {
            Boolean errors = false;
            String warnings = "Could not add nested concept condition because:\n";

            // Every missing field adds its own line, so the message lists all of them at once.
            // Only the name is tested with IsNullOrEmpty; the other three are tested through
            // Length.
            if (String.IsNullOrEmpty(this._nestedConceptName))
            {
                errors = true;
                warnings += "Nested Concept is not set\n";
            }

            if (this._nestedConceptConditionLevel.Length == 0)
            {
                errors = true;
                warnings += "Nested Concept Condition Level is not set\n";
            }

            if (this._nestedConceptConditionalOperator.Length == 0)
            {
                errors = true;
                warnings += "Conditional Operator is not set\n";
            }

            if (this._superConceptConditionLevel.Length == 0)
            {
                errors = true;
                warnings += "Super Concept Condition Level is not set\n";
            }

            if (!errors)
            {
                // The chosen conditional operator string becomes its code, and the argument
                // operator is always EQUAL_TO. For nested concept N at super level "Above
                // Expectation", the left argument is N and the right argument is N's chosen level
                // text. A super level other than the three strings adds nothing and shows no
                // message, and the form fields are not cleared in any case.
                int newConditionOperator = Rule.getOperatorCodeFromString(this._nestedConceptConditionalOperator);
                
                if (this._superConceptConditionLevel == "At Expectation")
                {
                    this._selectedRule.addAtExpectationCondition((int)OPERATORS.EQUAL_TO, newConditionOperator, this._nestedConceptName, this._nestedConceptConditionLevel); 
                    return;
                }
                else if (this._superConceptConditionLevel == "Above Expectation")
                {
                    this._selectedRule.addAboveExpectationCondition((int)OPERATORS.EQUAL_TO, newConditionOperator, this._nestedConceptName, this._nestedConceptConditionLevel);
                    return;
                }
                else if (this._superConceptConditionLevel == "Below Expectation")
                {
                    this._selectedRule.addBelowExpectationCondition((int)OPERATORS.EQUAL_TO, newConditionOperator, this._nestedConceptName, this._nestedConceptConditionLevel);
                    return;
                }
            }
            else
            {
                MessageBox.Show(warnings);
            }
        }

        public void addNewEnumMember()
        {
            // Count() on a string counts its characters through LINQ, so this is an emptiness
            // check like Length == 0. Only an empty name is refused.
            if (this._newEnumMember.Count() == 0)
            {
                MessageBox.Show("Cannot add new enum member because member name is blank.");
                return;
            }

            // The name field is cleared only after the member is added, ready for the next one.
            _selectedEnum.addMember(_newEnumMember);
            this.NewEnumMember = "";
        }

        public string NewEnumMember
        {
            get
            {
                return _newEnumMember;
            }
            set
            {
                _newEnumMember = value;
                OnPropertyChanged("NewEnumMember");
            }
        }

        public void addNewClassMember()
        {
            // Both the name and the type must be set, and each missing one gets its own line in
            // the message.
            if (this._newClassMemberName.Count() == 0 || String.IsNullOrEmpty(this._newClassMemberType))
            {
                string warnings = "Could not add new class member because:\n";
                if (this._newClassMemberName.Count() == 0)
                {
                    warnings += "Class Member Name is blank.\n";
                }
                if (String.IsNullOrEmpty(this._newClassMemberType))
                {
                    warnings += "Class Member Type is blank.\n";
                }
                MessageBox.Show(warnings);
                return;
            }

            // After the member is added to the selected class, every existing instance whose
            // ObjectType equals that class name gets a matching data entry with an empty value, so
            // each instance keeps one entry per class member.
            _selectedClass.addProperty(_newClassMemberType, _newClassMemberName);

            for (int i = 0; i < this._objectInstances.Objects.Count; i++)
            {
                if (this._objectInstances.Objects[i].ObjectType == this._selectedClass.ClassName)
                {
                    this._objectInstances.Objects[i].ObjectData.Add(new ObjectInstance.InstanceDataMember(this._newClassMemberName, ""));
                }
            }

            // Only the name is cleared; the type stays chosen for the next member.
            this.NewClassMemberName = "";
        }

        public String NewClassMemberType
        {
            get
            {
                return this._newClassMemberType;
            }
            set
            {
                this._newClassMemberType = value;
                this.OnPropertyChanged("NewClassMemberType");
            }
        }

        public String NewClassMemberName
        {
            get
            {
                return this._newClassMemberName;
            }
            set
            {
                this._newClassMemberName = value;
                OnPropertyChanged("NewClassMemberName");
            }
        }

        public ObservableCollection<string> MemberTypeDisplayStrings
        {
            get { return ClassObjectMember.MemberTypeDisplayStrings; }
        }

        public String NewTransitionFromState
        {
            get
            {
                return this._newTransitionFromState;
            }
            set
            {
                this._newTransitionFromState = value;
                OnPropertyChanged("NewTransitionFromState");
            }
        }

        public String NewTransitionToState
        {
            get
            {
                return this._newTransitionToState;
            }
            set
            {
                this._newTransitionToState = value;
                OnPropertyChanged("NewTransitionToState");
            }
        }

        public String NewTransitionTacticRef
        {
            get
            {
                return this._newTransitionTacticRef;
            }
            set
            {
                this._newTransitionTacticRef = value;
                OnPropertyChanged("NewTransitionTacticRef");
            }
        }

        public void addNewStateTransition()
        {
            bool errors = false;
            string warnings = "Could not add new state transition:\n";
            // All three fields must be non-empty, and each missing one adds to the message.
            if (this._newTransitionFromState == null || this._newTransitionFromState.Length == 0)
            {
                warnings += "From State is not set!";
                errors = true;
            }
            if (this._newTransitionToState == null || this._newTransitionToState.Length == 0)
            {
                warnings += "To State is not set!";
                errors = true;
            }
            if (this._newTransitionTacticRef == null || this._newTransitionTacticRef.Length == 0)
            {
                warnings += "Transition tactic is not set!";
                errors = true;
            }

            if (errors)
            {
                MessageBox.Show(warnings);
                return;
            }

            // When Rule.addNewTransition returns false, the fields are kept so that the user can
            // correct them.
            bool transitionAdded = this._selectedRule.addNewTransition(this._newTransitionFromState, this._newTransitionToState, this._newTransitionTacticRef);

            if (transitionAdded)
            {
                this.NewTransitionFromState = "";
                this.NewTransitionToState = "";
                this.NewTransitionTacticRef = "";
            }
            else
            {
                MessageBox.Show("Could not add state transition because the referenced tactic could not be found.");
                return;
            }
        }

        public void addNewTactic()
        {
            bool errors = false;
            string warnings = "Cannot add new tactic because:\n";
            if (this._newTacticContentType == null || this._newTacticContentType.Length == 0)
            {
                errors = true;
                warnings += "Tactic Content Type not set\n";
            }
            if (this._newTacticType == null || this._newTacticType.Length == 0)
            {
                errors = true;
                warnings += "Tactic Type not set\n";
            }
            if (this._newTacticName == null || this._newTacticName.Length == 0)
            {
                errors = true;
                warnings += "Tactic Name not set\n";
            }
            if (this._newTacticData == null || this._newTacticData.Length == 0)
            {
                errors = true;
                warnings += "Tactic Data not set\n";
            }

            if (!errors)
            {
                // The content type picks the message list or the audio list for the selected rule.
                if (this._newTacticContentType == "Message")
                    this._selectedRule.RuleTactics.addMessageTactic(this._newTacticName, this._newTacticType, this._newTacticData);
                else if (this._newTacticContentType == "Audio")
                    this._selectedRule.RuleTactics.addAudioTactic(this._newTacticName, this._newTacticType, this._newTacticData);

                // Every tactic in TacticsCollection whose name equals the new name gets the DKF
                // key and strategy handler from the form, so two tactics with the same name both
                // receive them.
                for (int i = 0; i < this._selectedRule.RuleTactics.TacticsCollection.Count; i++)
                {
                    if (this._selectedRule.RuleTactics.TacticsCollection[i].TacticName == this._newTacticName)
                    {
                        this._selectedRule.RuleTactics.TacticsCollection[i].DKFKeyName = this.NewTacticDKFKeyName;
                        this._selectedRule.RuleTactics.TacticsCollection[i].DKFStrategyHandler = this.NewTacticDKFStrategyHandler;
                    }
                }

                
                // Only the name and data are cleared; the type, the content type and the DKF
                // fields keep their values for the next tactic.
                this.NewTacticName = "";
                this.NewTacticData = "";
                return; // success
            }

            MessageBox.Show(warnings);
        }

        public String NewTacticName
        {
            get
            {
                return this._newTacticName;
            }
            set
            {
                this._newTacticName = value;
                OnPropertyChanged("NewTacticName");
            }
        }

        public String NewTacticData
        {
            get
            {
                return this._newTacticData;
            }
            set
            {
                this._newTacticData = value;
                OnPropertyChanged("NewTacticData");
            }
        }

        /// <summary>
        /// NewTacticType, NewTacticDKFKeyName and NewTacticDKFStrategyHandler raise no change
        /// notification, so setting them from code does not update the form.
        /// </summary>
        public String NewTacticType
        {
            get
            {
                return this._newTacticType;
            }
            set
            {
                this._newTacticType = value;
            }
        }

        public String NewTacticDKFKeyName
        {
            get
            {
                return this._newTacticDKFKeyName;
            }
            set
            {
                this._newTacticDKFKeyName = value;
            }
        }

        public String NewTacticDKFStrategyHandler
        {
            get
            {
                return this._newTacticDKFStrategyHandler;
            }
            set
            {
                this._newTacticDKFStrategyHandler = value;
            }
        }

	    /// <summary>
	    /// The setter ignores the value passed in and decides from _newTacticContentType: anything
	    /// other than "Audio" shows the content label and collapses the audio label. Each setter
	    /// calls the other only in the branch that makes its own label visible, and the other one
	    /// then takes its hidden branch, so the calls stop after one step.
	    /// </summary>
	    public Visibility ContentLabelVisible
        {
		    get { return _contentLabelVisible; } 
            set 
            {
                if ( this._newTacticContentType != "Audio" )
                {
                    this._contentLabelVisible = Visibility.Visible;
                    this.AudioLabelVisible = Visibility.Collapsed;
                }
                else
                {
                    this._contentLabelVisible = Visibility.Collapsed;
                }
                OnPropertyChanged("ContentLabelVisible");
            }
	    }

        /// <summary>
        /// For "Audio" this shows the audio label and hides the content label through its setter.
        /// Any other type, empty included, hides the audio label.
        /// </summary>
        public Visibility AudioLabelVisible
        {
            get { return _audioLabelVisible; }
            set 
            { 
                if (this._newTacticContentType == "Audio")
                {
                    this._audioLabelVisible = Visibility.Visible;
                    this.ContentLabelVisible = Visibility.Collapsed;
                }
                else
                {
                    this._audioLabelVisible = Visibility.Collapsed;
                }
                OnPropertyChanged("AudioLabelVisible");
            }
        }

        /// <summary>
        /// Both label setters are called only to recompute the labels; the values passed are
        /// ignored. No change is raised for NewTacticContentType itself.
        /// </summary>
        public String NewTacticContentType
        {
            get
            {
                return this._newTacticContentType;
            }
            set
            {
                this._newTacticContentType = value;

                this.AudioLabelVisible = Visibility.Visible;
                this.ContentLabelVisible = Visibility.Visible;
            }
        }

        public List<String> TacticContentTypes
        {
            get
            {
                return this._tacticContentTypes;
            }
        }

        public List<String> TacticTypes
        {
            get
            {
                return Tactic.TacticTypesList;
            }
        }

        public void addNewClass()
        {
            // The name takes a random non-negative int, for example unnamedClass12345, from a new
            // Random on each call. The class also gets its "nearest<ClassName>" function, flagged
            // as returning an object, so conditions can use it straight away.
            ClassObject newClass = new ClassObject(String.Format("unnamedClass{0}",new Random().Next()), this._simileClasses);
            this._simileClasses.addClassObject(ref newClass);
            this._conditionFunctions.Add("nearest" + newClass.ClassName);
            this._conditionFunctionReturnsObject.Add(true);
            this.OnPropertyChanged("ConditionFunctions");
            this.SelectedClassObject = newClass;
            this.SelectedEnum = null;
            this.SelectedRule = null;
        }

        public void addNewEnum()
        {
            // Selecting the new enum and clearing the class and rule selections brings the enum
            // editor forward; the instance, point and segment selections are not touched here.
            Enum newEnum = new Enum(this._simileEnums);
            newEnum.EnumName = String.Format("unnamedEnum{0}", new Random().Next());
            this._simileEnums.Enums.Add(newEnum);
            this.SelectedEnum = newEnum;
            this.SelectedClassObject = null;
            this.SelectedRule = null;
        }

        public void addNewRule()
        {
            // Rule(this) makes a top-level concept, while addNestedConcept uses the overload that
            // also takes the super concept.
            Rule newRule = new Rule(this);
            // The number starts at count plus one and goes up past any name still in use, so
            // after a removal a new name does not repeat an existing one.
            int conceptNumber = this._rules.Count + 1;
            // With NewConcept1 and NewConcept3 left after NewConcept2 was removed, the count is 2,
            // so the loop tries 3, finds it taken, and the new concept is named NewConcept4.
            while (this._rules.Any(rule => rule.RuleName == String.Format("NewConcept{0}", conceptNumber)))
                conceptNumber++;
            newRule.RuleName = String.Format("NewConcept{0}", conceptNumber);
            this._rules.Add(newRule);
            this.SelectedRule = newRule;
            this.SelectedEnum = null;
            this.SelectedClassObject = null;
        }

        public void addNestedConcept(String superConcept)
        {
            // Only top-level rules are searched for the super concept, so an unknown name, or the
            // name of a nested concept, adds nothing.
            Rule super = null;
            for (int i = 0; i < this._rules.Count; i++)
            {
                if (this._rules[i].RuleName == superConcept)
                {
                    super = this._rules[i];
                    break;
                }
            }
            if (super != null)
            {
                Rule newRuleNestedConcept = new Rule(this, super);
                // Numbering starts at how many nested concepts already exist and goes up past any
                // name the concept still holds.
                int conceptNumber = super.NestedConceptsContainer.NestedConcepts.Count;
                // If the concept holds NestedConcept0 and NestedConcept2, the count is 2, and if
                // hasNestedConcept reports NestedConcept2 as held, the new one becomes
                // NestedConcept3.
                while (super.hasNestedConcept(String.Format("NestedConcept{0}", conceptNumber)))
                    conceptNumber++;
                newRuleNestedConcept.RuleName = String.Format("NestedConcept{0}", conceptNumber);
                super.addNestedConcept(ref newRuleNestedConcept);
                this.SelectedRule = newRuleNestedConcept;
                this.SelectedEnum = null;
                this.SelectedClassObject = null;
            }
        }

        public void addNewObjectInstance(String className)
        {
            // Makes one instance for each class whose name matches, with one empty data entry per
            // class member, in member order. The loop does not stop at a match, so two classes
            // with the same name produce two instances, and an unknown class name produces none.
            for (int i = 0; i < this.SimileClasses.ClassObjects.Count; i++)
            {
                if (this.SimileClasses.ClassObjects[i].ClassName == className)
                {
                    ObjectInstance newInstance = new ObjectInstance(this._objectInstances);
                    ClassObject type = this.SimileClasses.ClassObjects[i];

                    newInstance.ObjectType = className;
                    newInstance.ObjectName = String.Format("unnamedInstance{0}",new Random().Next());
                    for (int j = 0; j < type.ClassMembers.Count; j++)
                    {
                        newInstance.addObjectData( type.ClassMembers[j].MemberName, "" );
                    }
                    this._objectInstances.Objects.Add(newInstance);
                }
            }
        }

        public void addNewPointObject()
        {
            // The new point is added to PointData but is not selected.
            Point3DInfo newPointObj = new Point3DInfo(this._pointContainer);
            newPointObj.PointName = String.Format("unnamedPoint{0}", new Random().Next());

            this._pointContainer.PointData.Add(newPointObj);
        }

        public void addNewLineSegmentObject()
        {
            // The new segment is added to Segments but is not selected.
            LineSegment3DInfo newSegmentObj = new LineSegment3DInfo(this._segmentContainer);
            newSegmentObj.SegmentName = String.Format("unnamedSegment{0}", new Random().Next());

            this._segmentContainer.Segments.Add(newSegmentObj);
        }

        public void removeRule(string ruleName)
        {
            // Removes the first top-level rule with that exact name and clears the selection first
            // when the selected rule has the same name. Nested concepts are not searched.
            for (int i = 0; i < this._rules.Count; i++)
            {
                if (this._rules[i].RuleName == ruleName)
                {
                    if (_selectedRule != null && _selectedRule.RuleName == ruleName)
                        this.SelectedRule = null;
                    this._rules.RemoveAt(i);
                    return;
                }
            }
        }

        public void removeEnum(string enumName)
        {
            for (int i = 0; i < this._simileEnums.Enums.Count; i++)
            {
                // After the enum is removed, its name leaves the shared member-type list, and
                // every class member of that type gets an empty type through updateClassTypes.
                if (this._simileEnums.Enums[i].EnumName == enumName)
                {
                    if (_selectedEnum != null && _selectedEnum.EnumName == enumName)
                        this.SelectedEnum = null;
                    this._simileEnums.Enums.RemoveAt(i);
                    ClassObjectMember.MemberTypeDisplayStrings.Remove(enumName);
                    updateClassTypes(true, enumName, null);
                    return;
                }
            }
        }

        public void removeClass(string className)
        {
            for (int i = 0; i < this._simileClasses.ClassObjects.Count; i++)
            {
                // Removes the first class with that name, along with its "nearest" function. The
                // same index is removed from both function lists so they stay aligned. Object
                // instances of the class are left in place.
                if (this._simileClasses.ClassObjects[i].ClassName == className)
                {
                    if (_selectedClass != null && _selectedClass.ClassName == className)
                        this.SelectedClassObject = null;
                    // Removes the class's own function, "nearest" plus the class name.
                    for (int j = 0; j < this._conditionFunctions.Count; j++)
                    {
                        if (this._conditionFunctions[j] == "nearest" + className)
                        {
                            this._conditionFunctions.RemoveAt(j);
                            this._conditionFunctionReturnsObject.RemoveAt(j);
                            break;
                        }
                    }
                    this._simileClasses.ClassObjects.RemoveAt(i);
                    return;
                }
            }
        }

        public void removeObjectInstance(string instanceName)
        {
            for (int i = 0; i < this._objectInstances.Objects.Count; i++)
            {
                // Removes only the first instance with that exact name; any later instance with
                // the same name stays.
                if (this._objectInstances.Objects[i].ObjectName == instanceName)
                {
                    this._objectInstances.Objects.RemoveAt(i);
                    return;
                }
            }
        }

        public void removePointObject(string pointName)
        {
            for (int i = 0; i < this._pointContainer.PointData.Count; i++)
            {
                // Clears the point selection first when the selected point has the same name.
                if (this._pointContainer.PointData[i].PointName == pointName)
                {
                    if (_selectedPoint != null && _selectedPoint.PointName == pointName)
                        this.SelectedPoint = null;
                    this._pointContainer.PointData.RemoveAt(i);
                    return;
                }
            }
        }

        public void removeSegmentObject(String segmentName)
        {
            for (int i = 0; i < this._segmentContainer.Segments.Count; i++)
            {
                // Clears the segment selection first when the selected segment has the same name.
                if (this._segmentContainer.Segments[i].SegmentName == segmentName)
                {
                    if (_selectedLineSegment != null && _selectedLineSegment.SegmentName == segmentName)
                        this.SelectedLineSegment = null;
                    this._segmentContainer.Segments.RemoveAt(i);
                    return;
                }
            }
        }

        public void clearAllData()
        {
            // Enum names leave the shared member-type list before the enums are cleared, and class
            // functions are removed before the classes are cleared, because both steps need the
            // objects still in place. Selections are not touched here; callers clear them
            // separately where they need to.
            this._rules.Clear();
            for (int i = 0; i < this._simileEnums.Enums.Count; i++)
            {
                ClassObjectMember.MemberTypeDisplayStrings.Remove(this._simileEnums.Enums[i].EnumName);
            }
            this._simileEnums.Enums.Clear();
            // Removes each class's own function, "nearest" plus the class name. The j-- keeps the
            // loop from skipping the next entry after a removal. The built-in functions stay.
            for (int i = 0; i < this._simileClasses.ClassObjects.Count; i++)
            {
                for (int j = 0; j < this._conditionFunctions.Count; j++)
                {
                    if (this._conditionFunctions[j] == "nearest" + this._simileClasses.ClassObjects[i].ClassName)
                    {
                        this._conditionFunctions.RemoveAt(j);
                        this._conditionFunctionReturnsObject.RemoveAt(j);
                        j--;
                    }
                }
            }
            this._simileClasses.ClassObjects.Clear();
            this._objectInstances.Objects.Clear();
            this._segmentContainer.Segments.Clear();
            this._pointContainer.PointData.Clear();
        }

        public void clearSelectedObjects()
        {
            // Passing null makes updateSelectedObject set all six selections to null and raise
            // each editor's visibility change.
            this.updateSelectedObject(null);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// After updateSelectedObject at most one of these six is non-null. The add methods set
        /// some of them directly and clear only the rule, enum and class selections.
        /// </summary>
        private Rule _selectedRule = null;
        private Enum _selectedEnum = null;
        private ClassObject _selectedClass = null;
        private ObjectInstance _selectedObjInstance = null;
        private LineSegment3DInfo _selectedLineSegment = null;
        private Point3DInfo _selectedPoint = null;

        private SimileClasses _simileClasses = null;
        private SimileEnums _simileEnums = null;
        private ObjectInstancesContainer _objectInstances = null;

        private Point3DInfoContainer _pointContainer = null;
        private LineSegment3DInfoContainer _segmentContainer = null;

        /// <summary>
        /// Holds the CompositeCollection built in the constructor; typed as IList so that
        /// SchemaViewCollection can return it as is.
        /// </summary>
        private System.Collections.IList _schemaViewCollection;

        /// <summary>
        /// Used as the owner of the dialogs this class shows, and as the window whose Title and
        /// Close the project commands change.
        /// </summary>
        private readonly Window _mainWindow;
        /// <summary>
        /// null means "not set" for these three; the save and write paths test for null and, in
        /// most places, for empty as well.
        /// </summary>
        private string _projectName = null;
        private string _projectFilePath = null;
        private string _outputFilePath = null;

        private bool _isLeftHandArgFunction;
        private bool _isRightHandArgFunction;

        //helpers for condition creation
        private string _leftHandFunction = "";
        private string _rightHandFunction = "";
        private string _leftHandXParam = "";
        private string _leftHandYParam = "";
        private string _leftHandZParam = "";
        private string _leftHandReturnMember = "";
        private string _rightHandXParam = "";
        private string _rightHandYParam = "";
        private string _rightHandZParam = "";
        private string _rightHandReturnMember = "";
        private string _newConditionLevel = "";
        private string _newLeftHandArg = "";
        private string _newRightHandArg = "";
        private int _newArgOperator = (int)OPERATORS.NONE;
        private int _newConditionOperator = (int)OPERATORS.NONE;
        private ObservableCollection<String> _conditionFunctions = null;
        private List<bool> _conditionFunctionReturnsObject = null;

        private string _nestedConceptName = "";
        private string _nestedConceptConditionLevel = "";
        private string _superConceptConditionLevel = "";
        private string _nestedConceptConditionalOperator = "";
        private List<String> _nestedConceptArgumentOperators = null;

        private string _newEnumMember = "";

        private string _newClassMemberType = "";
        private string _newClassMemberName = "";

        private string _newTacticName = "";
        private string _newTacticData = "";
        private string _newTacticType = "";
        private string _newTacticContentType = "";

        private string _newTacticDKFKeyName = "";
        private string _newTacticDKFStrategyHandler = "";

        private string _newTransitionFromState = "";
        private string _newTransitionToState = "";
        private string _newTransitionTacticRef = "";

        private bool _canUserEditSyntax;

        private bool _syntaxModified = false;
        private string _syntaxText = null;

        /// <summary>
        /// _giftHomePath, _giftImportPath and _projectHomePath are filled by loadConfigFile. A null
        /// _projectHomePath leaves the file dialogs at their default folder.
        /// </summary>
        private string _giftHomePath = null;
        private string _projectHomePath = null;
        private string _ecsclHomePath = null;
        private string _ecsclRefDLLPath = null;
        private string _ecsclJavaPath = null;
        private string _giftImportPath = null;

	    /// <summary>
	    /// Starts as Visible, because Visible is the zero value of the Visibility enum, while
	    /// _audioLabelVisible starts Collapsed.
	    /// </summary>
	    private Visibility _contentLabelVisible;
		private List<String> _tacticContentTypes;

        Visibility _audioLabelVisible = Visibility.Collapsed;

        #endregion
    }
}
