/*
 * Runs a multi-page performance-tuning questionnaire inside one wizard step. Each page, or frame,
 * asks one question, shows its answers as radio buttons and maps the chosen answer to a
 * connection-string keyword stored on the owning PerformanceTuningWizard through AddKey and
 * RemoveKey. Frames are kept in a Hashtable keyed by WizardFrameNames and are built per database
 * provider, either in the constructor or once the user answers the ProviderType frame. OnNext
 * stores the answer, runs the frame's optional MethodOnNext hook and follows the chosen option's
 * or the frame's NextFrame link, recording the frame it left in PreviousFrame so OnBack can
 * retrace the path. Each time the step is shown, the ShowStep handler rebuilds the radio buttons
 * for currentFrame, calls the optional MethodOnShow hook to add text boxes or check boxes, and
 * stacks the question, connection-option and description boxes; DisposeOptionButtons clears those
 * controls before every move.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using JalroNia.VisualStudio.DataTools.WizardFramework;

namespace JalroNia.VisualStudio.DataTools.Wizards {
    internal class PerformaceTuningWizardFramework : BaseStep {
        private const string footprint = "$Revision:   1.9  $";

        /// <summary>
        /// Frames of the active provider keyed by their WizardFrameNames value, plus the
        /// ProviderType frame when the provider is picked inside the wizard. Frames stay here
        /// across Back and Next, so their SelectedOption and any typed values survive revisits.
        /// Hashtable.Add throws on a duplicate key, so each frame name may be added only once per
        /// load.
        /// </summary>
        private System.Collections.Hashtable wizardFrames;
        /// <summary>
        /// Radio buttons built for the frame now on screen, in the same order as
        /// currentFrame.OptionList, so a button's position in this list is its option index;
        /// emptied by DisposeOptionButtons.
        /// </summary>
        private List<RadioButton> frameOptions;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the radio buttons and every text box or check box the show hooks add; all of its
        /// children are disposed on each frame change, and the hooks and handlers find their
        /// controls inside it by Name.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxOptions;
        private System.Windows.Forms.Label labelQuestion;
        private System.Windows.Forms.GroupBox groupBoxDescription;
        private System.Windows.Forms.Label labelDescription;
        /// <summary>
        /// Shows the current frame's connection-string keyword inside groupBoxConnOption; both are
        /// hidden for frames that store nothing.
        /// </summary>
        private System.Windows.Forms.Label labelConnOption;
        private System.Windows.Forms.GroupBox groupBoxConnOption;

        // A class specific to frame
        private sealed class PerformaceTuningWizardFrame {
            /// <summary>
            /// Identity of the frame; its ToString() text is also the prefix of every resource key
            /// the constructor reads, such as the _Question, _Title, _Description and _OptionN
            /// strings.
            /// </summary>
            internal WizardFrameNames FrameName;
            /// <summary>
            /// Frame that led here. It starts as Welcome, meaning the user entered from outside
            /// this step, and OnNext overwrites it on each forward move, so Back follows the path
            /// most recently taken rather than a fixed one.
            /// </summary>
            internal WizardFrameNames PreviousFrame;
            /// <summary>
            /// Default successor. OnNext replaces it with the chosen option's OptionNextFrame when
            /// that is not Welcome, and some hooks set it directly, so after a visit it holds the
            /// last route taken.
            /// </summary>
            internal WizardFrameNames NextFrame;
            internal String FrameTitle;
            /// <summary>
            /// Connection-string keyword this frame writes; null means the answer only steers
            /// routing and nothing is stored.
            /// </summary>
            internal String FrameConnectionOption;
            /// <summary>
            /// Number of radio buttons to build; zero for Welcome and DatabaseMetadataA, which show
            /// none.
            /// </summary>
            internal UInt32 NumberOfOptions;
            /// <summary>
            /// Zero-based index of the chosen option, converted from the one-based value given to
            /// the constructor; a frame built with 0 holds -1, which is never used as an index only
            /// because such frames have no options.
            /// </summary>
            internal Int32 SelectedOption;
            internal String FrameQuestion;
            internal String FrameDescription;
            /// <summary>
            /// One Option per radio button: texts come from resources, values and routes from the
            /// constructor's arrays.
            /// </summary>
            internal List<Option> OptionList;
            /// <summary>
            /// Optional hook run by OnNext after the generic keyword is stored; returning false
            /// keeps the user on this frame.
            /// </summary>
            internal ProcedureSpecificToFrame MethodOnNext;
            /// <summary>
            /// Optional hook run by the ShowStep handler after the radio buttons exist; its return
            /// value is ignored.
            /// </summary>
            internal ProcedureSpecificToFrame MethodOnShow;
            
            /// <summary>
            /// Builds a frame from resource strings and the given tables. When optionValues or
            /// optionNextFrames is not null it must hold at least numberOfOptions entries, because
            /// both are indexed by the same loop counter. selectedOption is one-based: passing 2
            /// preselects OptionList[1].
            /// </summary>
            internal PerformaceTuningWizardFrame(WizardFrameNames frameName, 
                                                    WizardFrameNames nextFrame, 
                                                    UInt32 numberOfOptions, 
                                                    Object[] optionValues, 
                                                    WizardFrameNames[] optionNextFrames, 
                                                    Int32 selectedOption, 
                                                    String frameConnectionOption,
                                                    ProcedureSpecificToFrame methodOnNext,
                                                    ProcedureSpecificToFrame methodOnShow) {
                // Lookups use the current thread culture; ResourceManager.GetString returns null
                // for a missing key, and the ShowStep handler hides the description box when this
                // is null or empty.
                FrameQuestion = Resources.ResourceManager.GetString(frameName.ToString() + "_Question", System.Threading.Thread.CurrentThread.CurrentCulture);
                FrameDescription = Resources.ResourceManager.GetString(frameName.ToString() + "_Description", System.Threading.Thread.CurrentThread.CurrentCulture);
                FrameName = frameName;
                // Welcome marks "came from outside this step" until OnNext links a real
                // predecessor.
                PreviousFrame = WizardFrameNames.Welcome;
                NextFrame = nextFrame;
                FrameTitle = Resources.ResourceManager.GetString(frameName.ToString() + "_Title", System.Threading.Thread.CurrentThread.CurrentCulture);
                NumberOfOptions = numberOfOptions;
                // One-based to index: the UpdateBatchSize frames pass 4, so OptionList[3], value
                // 0, starts selected.
                SelectedOption = selectedOption - 1;
                FrameConnectionOption = frameConnectionOption;
                MethodOnNext = methodOnNext;
                MethodOnShow = methodOnShow;

                OptionList = new List<Option>();
                // Option resource keys are numbered from 1, so the third option of UpdateBatchSize
                // reads UpdateBatchSize_Option3; InvariantCulture keeps the digits in a fixed
                // form.
                for(UInt64 i=0; i<numberOfOptions; i++) {
                    Option option = new Option(Resources.ResourceManager.GetString(frameName.ToString() + "_Option" + (i+1).ToString(System.Globalization.CultureInfo.InvariantCulture), System.Threading.Thread.CurrentThread.CurrentCulture));
                    OptionList.Add(option);
                    // A null entry inside a non-null array, such as the first value of
                    // SelectStatement1A, acts the same for that option: choosing it stores no
                    // keyword.
                    if(optionValues != null) {
                        // The option value is not set if this is null
                        OptionList[(Int32)i].OptionValue = optionValues[i];
                    }
                    // Without a route table every OptionNextFrame stays at Welcome, the enum's
                    // first member, which OnNext reads as "use the frame's NextFrame".
                    if(optionNextFrames != null) {
                        // The option next frame is not set if this is null
                        OptionList[(Int32)i].OptionNextFrame = optionNextFrames[i];
                    }
                }
            }

            // A class specific to the frame options
            internal sealed class Option {
                internal String Text;
                /// <summary>
                /// Value written under the frame's keyword when chosen; for free-entry options the
                /// text-box handlers replace it with the raw typed string, and the OnNext hooks
                /// parse it.
                /// </summary>
                internal Object OptionValue;
                /// <summary>
                /// Frame to jump to when this option is chosen; Welcome means the option has no
                /// route of its own.
                /// </summary>
                internal WizardFrameNames OptionNextFrame;

                internal Option(String text) {
                    Text = text;
                }
            }
        }

        /// <summary>
        /// Frame displayed now and acted on by OnNext, OnBack, the ShowStep handler and every hook.
        /// </summary>
        PerformaceTuningWizardFrame currentFrame;
        /// <summary>
        /// Set only by LoadFramesForSelectedProvider, before the provider's frames are added,
        /// because AddCommonFrames and DatabaseMetadataOnShowFrame branch on it.
        /// </summary>
        ProviderType currentProviderType;


        // Names of all frames used in all the wizard framework
        private enum WizardFrameNames {
            /// <summary>
            /// Welcome is the first member, value 0, so it is the default for every unset
            /// OptionNextFrame and serves as the "no frame" marker in OnNext and OnBack.
            /// </summary>
            Welcome,
            ProviderType,
            // Connection pooling frames
            ConnectionPoolSettings,
            ConnectionPoolSettingsA,
            ConnectionPoolSettingsB,
            ConnectionPoolSettingsC,
            ConnectionPoolSettingsD,
            ConnectionPoolSettingsE,
            ConnectionPoolSettingsF,
            //
            // Statement caching frame
            StatementCaching,
            StatementCaching4A,
            StatementCaching4B,
            StatementCaching4C,
            //
            MultipleDatabases,
            DatabaseMetadata,
            DatabaseMetadataA,
            UpdateBatch,
            UpdateBatchSize,
            Encryption,
            SelectStatement,
            SelectStatement1A,
            SelectStatement1A1,
            // DB2 frames
            DB2SelectStatement1B,
            DB2PreparedStatements2,
            DB2PreparedStatements2B,

            // Oracle frame
            OracleSelectStatements1B,
            OracleSelectStatements1B1,
            OracleSelectStatements1C,
            OracleSelectStatements1C1,
            
            OracleServerSettings2,
            OracleServerSettings2A,
            OracleServerSettings2B,
            OracleServerSettings2C,
            
            OraclePacketSize3A,
            OraclePacketSize3B,
            OracleUpdateBatch5B,
            OracleUpdateBatch5B1,
            OracleServerResultCache,
            OracleServerResultCacheA,
            OracleServerResultCacheB,
            //
            // Sybase and SQL Server Frames
            SybaseSelectStatements1,
            SybaseSelectStatements1A,
            SybaseConnectionCloning2,
            SybaseConnectionCloning2A,
            SybaseNetworkPacket3,
            //
            SybaseBufferSize4,
            SybaseBufferSize4A,       
            SybaseBufferSize4B,
            //
            SybaseNetworkPacket3A,
            SqlServerNetworkPacket3A,
            //
            ShowResult,
        };
        
        /// <summary>
        /// Hook signature. As MethodOnNext, true lets OnNext move on and false leaves the wizard on
        /// the current frame; as MethodOnShow the result is discarded.
        /// </summary>
        delegate Boolean ProcedureSpecificToFrame();

        /// <summary>
        /// Next, Previous and Name all point at this step because moving between frames re-enters
        /// the same step; OnNext and OnBack change NextStep and PreviousStep only when leaving it.
        /// </summary>
        internal PerformaceTuningWizardFramework(String providerName) {
            Name = "PerformaceTuningWizardFramework";
            NextStep = "PerformaceTuningWizardFramework";
            PreviousStep = "PerformaceTuningWizardFramework";
            AccessibleName = "PerformaceTuningWizardFramework";
            wizardFrames = new System.Collections.Hashtable();
            frameOptions = new List<RadioButton>();
            // Also subscribes the ShowStep handler that renders currentFrame each time the step
            // appears.
            InitializeComponent();

            // With no provider only the ProviderType frame exists; its four options are read by
            // SelectProviderName, which loads the real frames, and its show hook adds the
            // support-matrix link.
            if(providerName == null) {
                // First frame asking to set provider name
                AddFrame(WizardFrameNames.ProviderType,
                         WizardFrameNames.SelectStatement,
                         4,
                         null,
                         null,
                         1,
                         null,
                         SelectProviderName,
                         AddLinkForSupportMatrix);

                currentFrame = (PerformaceTuningWizardFrame) wizardFrames[WizardFrameNames.ProviderType];
            }
            else {
                // Load frames for a specific provider
                LoadFramesForSelectedProvider(providerName);
            
                // Set the first frame of each provider as the current frame
                PerformaceTuningWizardFrame welcomePTWFFrame = (PerformaceTuningWizardFrame) wizardFrames[WizardFrameNames.Welcome];
                // The Welcome frame has no options and is never displayed; it only records where a
                // provider's questions begin, SelectStatement for DB2 and Oracle,
                // SybaseSelectStatements1 for SQL Server and Sybase. This lookup needs one of the
                // four names LoadFramesForSelectedProvider recognises, since any other name adds
                // no Welcome frame.
                currentFrame = (PerformaceTuningWizardFrame) wizardFrames[welcomePTWFFrame.NextFrame];
            }
        }
        
        /// <summary>
        /// Moves forward one frame: reads the checked radio button, stores its value under the
        /// frame's keyword, runs MethodOnNext and, if that allows it, picks the successor and
        /// either switches currentFrame or sets NextStep to ShowResult. The keyword is stored
        /// before the hook runs, so a hook can overwrite it, and it stays stored even when the hook
        /// returns false.
        /// </summary>
        protected override void OnNext() {
            bool invokeMethod = true;

            PerformaceTuningWizardFrame.Option selectedOption = null;
            // Option-less frames skip this block; their SelectedOption may be -1, which would fail
            // as a list index.
            if(currentFrame.OptionList.Count != 0)
            {
                // Refreshes SelectedOption from the radio buttons first, so the value used is the
                // user's last click rather than the preselection.
                SetSelectedOption();
                // Storing needs both a value and a keyword: StatementCaching4B has true/false
                // values but no keyword, and options whose value is null, such as the "choose a
                // size" entries, only route.
                selectedOption = currentFrame.OptionList[currentFrame.SelectedOption];
                // Add connection string option to wizard
                if(selectedOption.OptionValue != null && currentFrame.FrameConnectionOption != null) {
                    ((PerformanceTuningWizard)Wizard).AddKey(currentFrame.FrameConnectionOption, selectedOption.OptionValue);
                }
            }

            // Method specific to frame to handle the option set by the user
            if(currentFrame.MethodOnNext != null) {
                // Runs after the generic store, so hooks such as OracleSelectStatements1B1OnNext
                // can add further keys or reset NextFrame before routing below.
                invokeMethod = currentFrame.MethodOnNext();
            }

            // When the hook refuses, nothing below runs: currentFrame, its buttons and NextStep
            // stay as they are so the user can correct the entry.
            if(invokeMethod == true) {
                // Select next frame
                if(selectedOption != null && selectedOption.OptionNextFrame != WizardFrameNames.Welcome) {
                    // The choice is written into the frame's NextFrame, so it persists for later
                    // visits.
                    currentFrame.NextFrame = selectedOption.OptionNextFrame;
                }
                
                // Select the next frame
                if(currentFrame.NextFrame == WizardFrameNames.ShowResult) {
                    // ShowResult is not in the table; it names the next wizard step, so
                    // currentFrame stays on the last question.
                    NextStep = "ShowResult";
                } else {
                    WizardFrameNames oldFrameName = currentFrame.FrameName;
                    NextStep = "PerformaceTuningWizardFramework";
                    // The successor must be present in wizardFrames; every route in the loaders
                    // names a frame added in the same load.
                    currentFrame = wizardFrames[currentFrame.NextFrame] as PerformaceTuningWizardFrame;
                    // Recording the predecessor is what lets OnBack retrace branches:
                    // DB2PreparedStatements2 reached directly from SelectStatement backs up to
                    // SelectStatement, not to DB2SelectStatement1B.
                    currentFrame.PreviousFrame = oldFrameName;
                }

                // Clears the old frame's controls so the next rendering starts from an empty
                // options box.
                DisposeOptionButtons();
                base.OnNext();
            }
        }
        
        /// <summary>
        /// Moves back one frame and removes the current frame's keyword, so an answer given on a
        /// branch the user backs out of does not stay stored.
        /// </summary>
        protected override void OnBack() {
            // Saves the current radio choice so this frame reopens with it if revisited.
            SetSelectedOption();
            // Remove connection string option from wizard
            if(currentFrame.FrameConnectionOption != null) {
                ((PerformanceTuningWizard)Wizard).RemoveKey(currentFrame.FrameConnectionOption);
            }

            // Select next frame
            if(currentFrame.PreviousFrame == WizardFrameNames.Welcome) {
                // Leaving the step entirely: currentFrame is left as is, so coming back into this
                // step shows the same frame.
                PreviousStep = "Welcome";
            }
            else {
                PreviousStep = "PerformaceTuningWizardFramework";
                // The previous frame's keyword is not touched here; it is removed only if the user
                // backs out of that frame too, and is stored again when Next is pressed on it.
                currentFrame = (PerformaceTuningWizardFrame) wizardFrames[currentFrame.PreviousFrame];
            } 

            // Clears this frame's controls before the step is re-shown for the previous frame.
            DisposeOptionButtons();
            base.OnBack();
        }
        
        /// <summary>
        /// Maps the provider display name to currentProviderType and adds that provider's frames.
        /// The type is set first because AddCommonFrames branches on it; any other string adds no
        /// frames and leaves currentProviderType unchanged.
        /// </summary>
        private void LoadFramesForSelectedProvider(String ProviderName) {
            switch(ProviderName) {
                case "DB2":
                    currentProviderType = ProviderType.Db2;
                    AddDB2Frames();
                    break;
                case "Oracle":
                    currentProviderType = ProviderType.Oracle;
                    AddOracleFrames();
                    break;
                case "Microsoft SQL Server":
                    currentProviderType = ProviderType.MicrosoftSqlServer;
                    AddSqlServerFrames();
                    break;
                case "Sybase SQL Server":
                    currentProviderType = ProviderType.Sybase;
                    AddSybaseFrames();
                    break;
            }
        }

        /// <summary>
        /// MethodOnNext of the ProviderType frame. The option index picks the provider name and the
        /// first question: indexes 0 and 1 start at SelectStatement, 2 and 3 at
        /// SybaseSelectStatements1, since SQL Server shares the Sybase question set. The
        /// ProviderType frame has no route table, so the NextFrame set here is the one OnNext
        /// follows.
        /// </summary>
        private Boolean SelectProviderName() {
            // Name in effect before this answer; null on the first pass, so the first answer
            // always loads frames.
            String providerName = null;
            if(Wizard.ProviderName != null) {
                providerName = Wizard.ProviderName;
            }

            switch(currentFrame.SelectedOption) {
                case 0:
                    Wizard.ProviderName = "DB2";
                    currentFrame.NextFrame = WizardFrameNames.SelectStatement;
                    break;
                case 1:
                    Wizard.ProviderName = "Oracle";
                    currentFrame.NextFrame = WizardFrameNames.SelectStatement;
                    break;
                case 2:
                    Wizard.ProviderName = "Microsoft SQL Server";
                    currentFrame.NextFrame = WizardFrameNames.SybaseSelectStatements1;
                    break;
                case 3:
                    Wizard.ProviderName = "Sybase SQL Server";
                    currentFrame.NextFrame = WizardFrameNames.SybaseSelectStatements1;
                    break;
            }
            
            // Load frame if the provider changed
            if(providerName != Wizard.ProviderName) {
                // A different provider replaces the whole table and drops answers given for the
                // old one; the ProviderType frame is put back so Back from the first question can
                // return to it. Picking the same provider again keeps the existing frames and
                // their selections.
                wizardFrames.Clear();
                wizardFrames.Add(WizardFrameNames.ProviderType, currentFrame);
                LoadFramesForSelectedProvider(Wizard.ProviderName);
            }
            // The link belongs only to the ProviderType frame. ControlCollection keys match Name
            // without regard to case, so this key finds the control named
            // "LinkLabelSupportMatrix".
            Controls.RemoveByKey("linkLabelSupportMatrix");
            return true;
        }
        
        private Boolean AddLinkForSupportMatrix() {
            // Guards against a second link when the ProviderType frame is shown again after Back.
            if(!Controls.ContainsKey("linkLabelSupportMatrix")) {
                LinkLabel linkLabelSupportMatrix = new LinkLabel();
                linkLabelSupportMatrix.AccessibleName = "LinkLabelSupportMatrix";
                linkLabelSupportMatrix.AutoSize = true;
                linkLabelSupportMatrix.Location = new System.Drawing.Point(41, 193);
                linkLabelSupportMatrix.Name = "LinkLabelSupportMatrix";
                linkLabelSupportMatrix.Size = new System.Drawing.Size(124, 13);
                linkLabelSupportMatrix.TabIndex = 22;
                linkLabelSupportMatrix.TabStop = true;
                linkLabelSupportMatrix.Text = "Database Support Matrix";
                // The link area spans all 23 characters of the label text.
                linkLabelSupportMatrix.LinkArea = new LinkArea( 0, 23);
                // LinkData carries the address that LinkLabelSupportMatrix_LinkClicked opens.
                linkLabelSupportMatrix.Links[0].LinkData = "http://www.vendor-site.example/products/net/matrix/dotnetmatrix.htm";
                linkLabelSupportMatrix.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkLabelSupportMatrix_LinkClicked);

                // Added to the step itself rather than groupBoxOptions, so DisposeOptionButtons
                // leaves it alone; SetChildIndex 0 brings it to the front of the z-order.
                Controls.Add(linkLabelSupportMatrix);
                Controls.SetChildIndex(linkLabelSupportMatrix, 0);
            }
            return true;
        }

        /// <summary>
        /// Builds a frame from the given tables and registers it under its name; the arguments pass
        /// through unchanged to the frame constructor, whose selectedOption is one-based.
        /// </summary>
        private void AddFrame(WizardFrameNames frameName, WizardFrameNames nextFrame, UInt32 numberOfOptions, Object[] optionValues, WizardFrameNames[] optionNextFrames, Int32 selectedOption, String frameConnectionOption, ProcedureSpecificToFrame methodOnNext, ProcedureSpecificToFrame methodOnShow) {
            PerformaceTuningWizardFrame ptwFFrame = new PerformaceTuningWizardFrame(frameName, 
                                                                                    nextFrame, 
                                                                                    numberOfOptions,
                                                                                    optionValues,
                                                                                    optionNextFrames,
                                                                                    selectedOption,
                                                                                    frameConnectionOption,
                                                                                    methodOnNext,
                                                                                    methodOnShow);
            // Hashtable.Add throws ArgumentException if this name is already present, which is why
            // provider-specific frames such as SybaseNetworkPacket3 are added outside the shared
            // loaders.
            wizardFrames.Add(frameName, ptwFFrame);
        }

        /// <summary>
        /// DB2 question graph: select-statement questions on cursor description caching and cursors
        /// with hold, prepared-statement deferral, then the shared pool and metadata frames, ending
        /// with update batch size and encryption. Statement caching is skipped for DB2 inside
        /// AddCommonFrames.
        /// </summary>
        private void AddDB2Frames() {            
            // Never displayed; the constructor only reads its NextFrame to find the first
            // question.
            AddFrame(   WizardFrameNames.Welcome,
                        WizardFrameNames.SelectStatement,
                        0,
                        null,
                        null,
                        1,
                        null,
                        null,
                        null);

            // Routing only: option 1 (default) asks about cursor description caching, option 2
            // jumps straight to DB2PreparedStatements2.
            AddFrame(   WizardFrameNames.SelectStatement,
                        WizardFrameNames.SelectStatement1A,
                        2,
                        null,
                        new WizardFrameNames[] {    WizardFrameNames.SelectStatement1A,
                                                    WizardFrameNames.DB2PreparedStatements2},
                        1,
                        null,
                        null,
                        null);
            
            // Option 1 stores nothing and asks the follow-up 1A1; option 2, the default, stores
            // true and skips to DB2SelectStatement1B.
            AddFrame(   WizardFrameNames.SelectStatement1A,
                        WizardFrameNames.SelectStatement1A1,
                        2,
                        new object[] {null, true},
                        new WizardFrameNames[] {    WizardFrameNames.SelectStatement1A1,
                                                    WizardFrameNames.DB2SelectStatement1B},
                        2,
                        "Cursor Description Cache",
                        null,
                        null);

            // Same keyword as 1A; on the path through here 1A stored nothing, so the stored value
            // comes only from this answer.
            AddFrame(   WizardFrameNames.SelectStatement1A1,
                        WizardFrameNames.DB2SelectStatement1B,
                        2,
                        new object[] {true, false},
                        null,
                        1,
                        "Cursor Description Cache",
                        null,
                        null);

            // Stores true or false under "Cursors With Hold"; default false.
            AddFrame(   WizardFrameNames.DB2SelectStatement1B,
                        WizardFrameNames.DB2PreparedStatements2,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Cursors With Hold",
                        null,
                        null);

            // Option 1 stores nothing and asks 2B; option 2, the default, stores true and goes to
            // the pool frames.
            AddFrame(   WizardFrameNames.DB2PreparedStatements2,
                        WizardFrameNames.DB2PreparedStatements2B,
                        2,
                        new object[] {null, true},
                        new WizardFrameNames[] {    WizardFrameNames.DB2PreparedStatements2B,
                                                    WizardFrameNames.ConnectionPoolSettings},
                        2,
                        "Defer Prepare",
                        null,
                        null);

            // Follow-up for "Defer Prepare"; both answers lead to the pool frames.
            AddFrame(   WizardFrameNames.DB2PreparedStatements2B,
                        WizardFrameNames.ConnectionPoolSettings,
                        2,
                        new object[] {false, true},
                        null,
                        2,
                        "Defer Prepare",
                        null,
                        null);

            // Common frames
            AddCommonFrames();

            // Update batch size frames
            AddFrame(   WizardFrameNames.UpdateBatchSize,
                        WizardFrameNames.Encryption,
                        4,
                        new object[] {25, 50, 125, 0},
                        null,
                        4,
                        "UpdateBatchSize",
                        null,
                        null);

            // Encryption ends every provider's questionnaire: its NextFrame ShowResult makes
            // OnNext leave the step. The UpdateBatchSize frame above defaults to its fourth value,
            // 0.
            AddFrame(   WizardFrameNames.Encryption,
                        WizardFrameNames.ShowResult,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Encryption",
                        null,
                        null);
        }

        /// <summary>
        /// SQL Server reuses the Sybase question set and only swaps the network-packet branch for
        /// SqlServerNetworkPacket3A. The shared frames are added first; SybaseNetworkPacket3 is
        /// added here or in AddSybaseFrames because the shared loader must not add it twice.
        /// </summary>
        private void AddSqlServerFrames() {
            AddFramesCommonToSybaseAndSQLServer();
            
            // Option 1 opens the packet-size list; option 2, the default, stores 0 and skips to
            // SybaseBufferSize4.
            AddFrame(   WizardFrameNames.SybaseNetworkPacket3,
                        WizardFrameNames.SqlServerNetworkPacket3A,
                        2,
                        new object[] {null, 0},
                        new WizardFrameNames[] {    WizardFrameNames.SqlServerNetworkPacket3A,
                                                    WizardFrameNames.SybaseBufferSize4},
                        2,
                        "Packet Size",
                        null,
                        null);

            // Five sizes where the fifth value starts null and is filled from the text box
            // SybaseNetworkPacket3AOnShowFrame adds; default is the third, 10.
            AddFrame(   WizardFrameNames.SqlServerNetworkPacket3A,
                        WizardFrameNames.SybaseBufferSize4,
                        5,
                        new object[] {1, 5, 10, 20, null},
                        null,
                        3,
                        "Packet Size",
                        SybaseNetworkPacket3AOnNext,
                        SybaseNetworkPacket3AOnShowFrame);

        }

        /// <summary>
        /// Same as AddSqlServerFrames except that the packet branch leads to SybaseNetworkPacket3A,
        /// which uses the same two hooks.
        /// </summary>
        private void AddSybaseFrames() {
            AddFramesCommonToSybaseAndSQLServer();
            
            AddFrame(   WizardFrameNames.SybaseNetworkPacket3,
                        WizardFrameNames.SybaseNetworkPacket3A,
                        2,
                        new object[] {null, 0},
                        new WizardFrameNames[] {    WizardFrameNames.SybaseNetworkPacket3A,
                                                    WizardFrameNames.SybaseBufferSize4},
                        2,
                        "Packet Size",
                        null,
                        null);

            AddFrame(   WizardFrameNames.SybaseNetworkPacket3A,
                        WizardFrameNames.SybaseBufferSize4,
                        5,
                        new object[] {1, 5, 10, 20, null},
                        null,
                        3,
                        "Packet Size",
                        SybaseNetworkPacket3AOnNext,
                        SybaseNetworkPacket3AOnShowFrame);
        }

        /// <summary>
        /// Frames shared by Sybase and SQL Server: text size, connection cloning, buffer size and
        /// select method, then the common pool frames and the update-batch and encryption ending.
        /// SybaseConnectionCloning2 and 2A route to SybaseNetworkPacket3, which the caller adds.
        /// </summary>
        private void AddFramesCommonToSybaseAndSQLServer() {
            AddFrame(   WizardFrameNames.Welcome,
                        WizardFrameNames.SybaseSelectStatements1,
                        0,
                        null,
                        null,
                        1,
                        null,
                        null,
                        null);
   
            // Option 1 stores nothing and shows the size list; option 2, the default, stores
            // 1048576 and skips to connection cloning.
            AddFrame(   WizardFrameNames.SybaseSelectStatements1,
                        WizardFrameNames.SybaseSelectStatements1A,
                        2,
                        new object[] {null, 1048576},
                        new WizardFrameNames[] {    WizardFrameNames.SybaseSelectStatements1A,
                                                    WizardFrameNames.SybaseConnectionCloning2},
                        2,
                        "Text Size",
                        null,
                        null);

            // Each listed value is stored as is under "Text Size"; default is the first.
            AddFrame(   WizardFrameNames.SybaseSelectStatements1A,
                        WizardFrameNames.SybaseConnectionCloning2,
                        5,
                        new object[] {1048576, 2097152, 5242880, 10485760, 52428800},
                        null,
                        1,
                        "Text Size",
                        null,
                        null);
            
            // Option 1 stores nothing and asks 2A; option 2, the default, stores false and goes to
            // the packet-size frame.
            AddFrame(   WizardFrameNames.SybaseConnectionCloning2,
                        WizardFrameNames.SybaseConnectionCloning2A,
                        2,
                        new object[] {null, false},
                        new WizardFrameNames[] {    WizardFrameNames.SybaseConnectionCloning2A,
                                                    WizardFrameNames.SybaseNetworkPacket3},
                        2,
                        "Clone Connection If Needed",
                        null,
                        null);

            // Follow-up for "Clone Connection If Needed"; default false.
            AddFrame(   WizardFrameNames.SybaseConnectionCloning2A,
                        WizardFrameNames.SybaseNetworkPacket3,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Clone Connection If Needed",
                        null,
                        null);
            
            // Option 1 stores nothing and asks for a fetch buffer size; option 2, the default,
            // stores "Direct" and jumps to the pool frames, and SybaseBufferSize4OnNext then also
            // stores a fixed fetch buffer size.
            AddFrame(   WizardFrameNames.SybaseBufferSize4,
                        WizardFrameNames.SybaseBufferSize4A,
                        2,
                        new object[] {null, "Direct"},
                        new WizardFrameNames[] {    WizardFrameNames.SybaseBufferSize4A,
                                                    WizardFrameNames.ConnectionPoolSettings},
                        2,
                        "Select Method",
                        SybaseBufferSize4OnNext,
                        null);
            
            // Six fetch buffer sizes stored as listed; default is the first.
            AddFrame(   WizardFrameNames.SybaseBufferSize4A,
                        WizardFrameNames.SybaseBufferSize4B,
                        6,
                        new object[] {20480, 51200, 102400, 1048576, 2097152, 1024},
                        null,
                        1,
                        "Fetch Buffer Size",
                        null,
                        null);

            // After a buffer size is chosen the select method is still asked, with both answers
            // stored under "Select Method"; default "Direct".
            AddFrame(   WizardFrameNames.SybaseBufferSize4B,
                        WizardFrameNames.ConnectionPoolSettings,
                        2,
                        new object[] {"Cursor", "Direct"},
                        null,
                        2,
                        "Select Method",
                        null,
                        null);

            // Common frames
            AddCommonFrames();
            
            // Update batch size frames
            AddFrame(   WizardFrameNames.UpdateBatchSize,
                        WizardFrameNames.Encryption,
                        4,
                        new object[] {25, 50, 125, 0},
                        null,
                        4,
                        "UpdateBatchSize",
                        null,
                        null);

            // Ends the Sybase and SQL Server questionnaire; ShowResult leaves the step.
            AddFrame(   WizardFrameNames.Encryption,
                        WizardFrameNames.ShowResult,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Encryption",
                        null,
                        null);
        }
        
        /// <summary>
        /// Oracle question graph: select statements (cursor description caching, fetch array sizing
        /// from rows and columns, wire protocol mode), a chain of server-type questions, session
        /// data unit, the common frames with result caching, then update batch behaviour and
        /// encryption.
        /// </summary>
        private void AddOracleFrames() {
            // Never displayed; marks SelectStatement as the first Oracle question.
            AddFrame(   WizardFrameNames.Welcome,
                        WizardFrameNames.SelectStatement,
                        0,
                        null,
                        null,
                        1,
                        null,
                        null,
                        null);

            // Routing only: option 1 (default) asks the select-statement questions, option 2 jumps
            // to OracleServerSettings2.
            AddFrame(   WizardFrameNames.SelectStatement,
                        WizardFrameNames.SelectStatement1A,
                        2,
                        null,
                        new WizardFrameNames[] {    WizardFrameNames.SelectStatement1A,
                                                    WizardFrameNames.OracleServerSettings2},
                        1,
                        null,
                        null,
                        null);

            // Option 1 (default) stores nothing and asks 1A1; option 2 stores false and skips to
            // OracleSelectStatements1B.
            AddFrame(   WizardFrameNames.SelectStatement1A,
                        WizardFrameNames.SelectStatement1A1,
                        2,
                        new object[] {null, false},
                        new WizardFrameNames[] {    WizardFrameNames.SelectStatement1A1,
                                                    WizardFrameNames.OracleSelectStatements1B},
                        1,
                        "Cursor Description Cache",
                        null,
                        null);

            // Follow-up for "Cursor Description Cache"; default true.
            AddFrame(   WizardFrameNames.SelectStatement1A1,
                        WizardFrameNames.OracleSelectStatements1B,
                        2,
                        new object[] {true, false},
                        null,
                        1,
                        "Cursor Description Cache",
                        null,
                        null);

            // Rows-per-batch choice with no keyword, read later by
            // OracleSelectStatements1B1OnNext; the first two values are both 10, and that hook
            // routes differently when index 0 was chosen.
            AddFrame(   WizardFrameNames.OracleSelectStatements1B,
                        WizardFrameNames.OracleSelectStatements1B1,
                        5,
                        new object[] {10, 10, 50, 200, 500},
                        null,
                        3,   
                        null,
                        null,
                        null);

            // Column-count choice with no keyword; its hook turns this answer and 1B's into the
            // "Fetch Array Size" key and picks the next frame.
            AddFrame(   WizardFrameNames.OracleSelectStatements1B1,
                        WizardFrameNames.OracleSelectStatements1C,
                        4,
                        new object[] {5, 10, 10, 40},
                        null,
                        4,
                        null,
                        OracleSelectStatements1B1OnNext,
                        null);

            // Option 1 stores nothing and asks 1C1; option 2, the default, stores 1 and goes to
            // the server-type frames.
            AddFrame(   WizardFrameNames.OracleSelectStatements1C,
                        WizardFrameNames.OracleSelectStatements1C1,
                        2,
                        new object[] {null, 1},
                        new WizardFrameNames[] {    WizardFrameNames.OracleSelectStatements1C1,
                                                    WizardFrameNames.OracleServerSettings2},
                        2,
                        "Wire Protocol Mode",
                        null,
                        null);

            // Follow-up for "Wire Protocol Mode"; default stores 1.
            AddFrame(   WizardFrameNames.OracleSelectStatements1C1,
                        WizardFrameNames.OracleServerSettings2,
                        2,
                        new object[] {2, 1},
                        null,
                        2,
                        "Wire Protocol Mode",
                        null,
                        null);

            // Four chained server-type frames each offer "Dedicated", which jumps to the pool
            // frames, or a second answer that stores nothing and asks the next link; in 2C both
            // answers go on to OraclePacketSize3A.
            AddFrame(   WizardFrameNames.OracleServerSettings2,
                        WizardFrameNames.OracleServerSettings2A,
                        2,
                        new object[] {"Dedicated", null},
                        new WizardFrameNames[] {    WizardFrameNames.ConnectionPoolSettings,
                                                    WizardFrameNames.OracleServerSettings2A},
                        2,
                        "Server Type",
                        null,
                        null);

            AddFrame(   WizardFrameNames.OracleServerSettings2A,
                        WizardFrameNames.OracleServerSettings2B,
                        2,
                        new object[] {"Dedicated", null},
                        new WizardFrameNames[] {    WizardFrameNames.ConnectionPoolSettings,
                                                    WizardFrameNames.OracleServerSettings2B},
                        2,
                        "Server Type",
                        null,
                        null);

            AddFrame(   WizardFrameNames.OracleServerSettings2B,
                        WizardFrameNames.OracleServerSettings2C,
                        2,
                        new object[] {"Dedicated", null},
                        new WizardFrameNames[] {    WizardFrameNames.ConnectionPoolSettings,
                                                    WizardFrameNames.OracleServerSettings2C},
                        2,
                        "Server Type",
                        null,
                        null);

            // No route table, so both answers continue to OraclePacketSize3A; option 2, the
            // default, stores nothing.
            AddFrame(   WizardFrameNames.OracleServerSettings2C,
                        WizardFrameNames.OraclePacketSize3A,
                        2,
                        new object[] {"Dedicated", null},
                        null,
                        2,
                        "Server Type",
                        null,
                        null);

            // Option 1 stores nothing and opens the custom size frame; option 2, the default,
            // stores 8192 and goes to the pool frames.
            AddFrame(   WizardFrameNames.OraclePacketSize3A,
                        WizardFrameNames.ConnectionPoolSettings,
                        2,
                        new object[] {null, 8192},
                        new WizardFrameNames[] {    WizardFrameNames.OraclePacketSize3B,
                                                    WizardFrameNames.ConnectionPoolSettings},
                        2,
                        "Session Data Unit",
                        null,
                        null);

            // The fifth option is a typed size: OraclePacketSize3BOnShowFrame adds its text box
            // and OraclePacketSize3BOnNext checks it.
            AddFrame(   WizardFrameNames.OraclePacketSize3B,
                        WizardFrameNames.ConnectionPoolSettings,
                        5,
                        new object[] {5120, 8192, 10240, 15360, null},
                        null,
                        2,
                        "Session Data Unit",
                        OraclePacketSize3BOnNext,
                        OraclePacketSize3BOnShowFrame);
            
            // Common frames
            AddCommonFrames();

            // Update batch size frames
            AddFrame(   WizardFrameNames.UpdateBatchSize,
                        WizardFrameNames.OracleUpdateBatch5B,
                        4,
                        new object[] {25, 50, 125, 0},
                        null,
                        4,
                        "UpdateBatchSize",
                        null,
                        null);

            // Option 1 (default) stores nothing and asks 5B1; option 2 stores "NoOptimizations"
            // and goes to Encryption.
            AddFrame(   WizardFrameNames.OracleUpdateBatch5B,
                        WizardFrameNames.OracleUpdateBatch5B1,
                        2,
                        new object[] {null, "NoOptimizations"},
                        new WizardFrameNames[] {    WizardFrameNames.OracleUpdateBatch5B1,
                                                    WizardFrameNames.Encryption},
                        1,
                        "Batch Update Behavior",
                        null,
                        null);

            // Two array-bind behaviours, both stored under the same keyword as 5B.
            AddFrame(   WizardFrameNames.OracleUpdateBatch5B1,
                        WizardFrameNames.Encryption,
                        2,
                        new object[] {"ArrayBindOnlyInserts", "ArrayBindWhenPossible"},
                        null,
                        1,
                        "Batch Update Behavior",
                        null,
                        null);

            // Ends the Oracle questionnaire; ShowResult leaves the step.
            AddFrame(   WizardFrameNames.Encryption,
                        WizardFrameNames.ShowResult,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Encryption",
                        null,
                        null);
        }

        /// <summary>
        /// Pool, statement-cache, enlistment, metadata and update-batch frames used by every
        /// provider. It reads currentProviderType: DB2 skips the statement-cache frames, and Oracle
        /// inserts server result cache frames between metadata and update batch.
        /// </summary>
        private void AddCommonFrames() {
            // Option 1 (default) stores Pooling true and walks the pool settings; option 2 stores
            // false and skips to MultipleDatabases.
            AddFrame(   WizardFrameNames.ConnectionPoolSettings,
                        WizardFrameNames.ConnectionPoolSettingsA,
                        2,
                        new Object[] {true, false},
                        new WizardFrameNames[] {    WizardFrameNames.ConnectionPoolSettingsA,
                                                    WizardFrameNames.MultipleDatabases},
                        1,
                        "Pooling",
                        null,
                        null);

            // Option 1 stores nothing and asks for a timeout; option 2, the default, stores 0 and
            // skips to connection reset.
            AddFrame(   WizardFrameNames.ConnectionPoolSettingsA,
                        WizardFrameNames.ConnectionPoolSettingsB,
                        2,
                        new object[] {null, 0},
                        new WizardFrameNames[] {    WizardFrameNames.ConnectionPoolSettingsB,
                                                    WizardFrameNames.ConnectionPoolSettingsC},
                        2,
                        "Load Balance Timeout",
                        null,
                        null);

            // Timeout values stored as listed; default is the third, 600.
            AddFrame(   WizardFrameNames.ConnectionPoolSettingsB,
                        WizardFrameNames.ConnectionPoolSettingsC,
                        5,
                        new object[] {60, 300, 600, 1800, 10800},
                        null,
                        3,
                        "Load Balance Timeout",
                        null,
                        null);

            // Stores true or false under "Connection Reset"; default false.
            AddFrame(   WizardFrameNames.ConnectionPoolSettingsC,
                        WizardFrameNames.ConnectionPoolSettingsD,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Connection Reset",
                        null,
                        null);

            // Max pool size; CompareMaxPoolAndMinPool reads this frame's current selection later.
            AddFrame(   WizardFrameNames.ConnectionPoolSettingsD,
                        WizardFrameNames.ConnectionPoolSettingsE,
                        4,
                        new object[] {100, 200, 500, 1000},
                        null,
                        1,
                        "Max Pool Size",
                        null,
                        null);

            // DB2 routes the "skip minimum pool size" answer straight to MultipleDatabases; other
            // providers go on to statement caching.
            if(currentProviderType == ProviderType.Db2) {
                // Routing only: option 1 asks the minimum pool size, option 2, the default, skips
                // it.
                AddFrame(   WizardFrameNames.ConnectionPoolSettingsE,
                        WizardFrameNames.ConnectionPoolSettingsF,
                        2,
                        null,
                        new WizardFrameNames[] { WizardFrameNames.ConnectionPoolSettingsF, WizardFrameNames.MultipleDatabases},
                        2,
                        null,
                        null,
                        null);

                // Min pool size; stored under "Min Pool Size" and compared with the max by
                // CompareMaxPoolAndMinPool.
                AddFrame(   WizardFrameNames.ConnectionPoolSettingsF,
                        WizardFrameNames.MultipleDatabases,
                        4,
                        new object[] {5, 20, 100, 500},
                        null,
                        1,
                        "Min Pool Size",
                        null,
                        null);
            }
            else {
                // Routing only: option 1 asks the minimum pool size, option 2, the default, skips
                // to statement caching.
                AddFrame(   WizardFrameNames.ConnectionPoolSettingsE,
                        WizardFrameNames.ConnectionPoolSettingsF,
                        2,
                        null,
                        new WizardFrameNames[] { WizardFrameNames.ConnectionPoolSettingsF, WizardFrameNames.StatementCaching},
                        2,
                        null,
                        null,
                        null);

                AddFrame(   WizardFrameNames.ConnectionPoolSettingsF,
                        WizardFrameNames.StatementCaching,
                        4,
                        new object[] {5, 20, 100, 500},
                        null,
                        1,
                        "Min Pool Size",
                        null,
                        null);

                // Option 1 (default) stores "Auto" and asks the cache size; option 2 stores
                // nothing and asks 4B.
                AddFrame(   WizardFrameNames.StatementCaching,
                        WizardFrameNames.StatementCaching4A,
                        2,
                        new object[] {"Auto", null},
                        new WizardFrameNames[] {    WizardFrameNames.StatementCaching4A,
                                                    WizardFrameNames.StatementCaching4B},
                        1,
                        "Statement Cache Mode",
                        null,
                        null);

                // The fourth option is a typed size whose value starts null;
                // StatementCaching4AOnShowFrame adds its text box and StatementCaching4AOnNext
                // checks it.
                AddFrame(   WizardFrameNames.StatementCaching4A,
                        WizardFrameNames.MultipleDatabases,
                        4,
                        new object[] {10, 20, 50, null},
                        null,
                        1,
                        "Max Statement Cache Size",
                        StatementCaching4AOnNext,
                        StatementCaching4AOnShowFrame);

                // Carries true/false values but no keyword, so only its routes matter: option 1
                // asks 4C, option 2 goes to MultipleDatabases.
                AddFrame(   WizardFrameNames.StatementCaching4B,
                        WizardFrameNames.StatementCaching4C,
                        2,
                        new object[] {true, false},
                        new WizardFrameNames[] {    WizardFrameNames.StatementCaching4C,
                                                    WizardFrameNames.MultipleDatabases},
                        1,
                        null,
                        null,
                        null);

                // Both answers lead back to the cache-size frame 4A, whose PreviousFrame then
                // becomes 4C.
                AddFrame(   WizardFrameNames.StatementCaching4C,
                        WizardFrameNames.StatementCaching4A,
                        2,
                        new object[] {"ExplicitOnly", "Auto"},
                        null,
                        1,
                        "Statement Cache Mode",
                        null,
                        null);
            }
         
            // Every pool path, including pooling off, converges here, so its hook reconciles max
            // and min pool size after both may have been answered.
            AddFrame(   WizardFrameNames.MultipleDatabases,
                        WizardFrameNames.DatabaseMetadata,
                        2,
                        new object[] {true, false},
                        null,
                        2,
                        "Enlist",
                        CompareMaxPoolAndMinPool,
                        null);

            // Only Oracle gets the server result cache frames between metadata and update batch.
            if(currentProviderType == ProviderType.Oracle) {
                // Routing only, since there is no keyword: option 1 opens the metadata check
                // boxes, option 2, the default, skips to result caching.
                AddFrame(   WizardFrameNames.DatabaseMetadata,
                            WizardFrameNames.DatabaseMetadataA,
                            2,
                            new object[] {true, false},
                            new WizardFrameNames[] {    WizardFrameNames.DatabaseMetadataA,
                                                        WizardFrameNames.OracleServerResultCache},
                            2,
                            null,
                            null,
                            null);

                // No radio buttons: zero options give an empty OptionList and SelectedOption -1,
                // and the check boxes added by DatabaseMetadataOnShowFrame supply the answer.
                AddFrame(   WizardFrameNames.DatabaseMetadataA,
                            WizardFrameNames.OracleServerResultCache,
                            0,
                            null,
                            null,
                            0,
                            "Schema Options",
                            DatabaseMetadataOnNext,
                            DatabaseMetadataOnShowFrame);

                // Routing only: option 1 asks 1A-style follow-up OracleServerResultCacheA, option
                // 2, the default, goes to UpdateBatch.
                AddFrame(   WizardFrameNames.OracleServerResultCache,
                            WizardFrameNames.OracleServerResultCacheA,
                            2,
                            null,
                            new WizardFrameNames[] {    WizardFrameNames.OracleServerResultCacheA,
                                                        WizardFrameNames.UpdateBatch},
                            2,
                            null,
                            null,
                            null);

                // Routing only: option 1 asks OracleServerResultCacheB, option 2, the default,
                // goes to UpdateBatch.
                AddFrame(   WizardFrameNames.OracleServerResultCacheA,
                            WizardFrameNames.UpdateBatch,
                            2,
                            null,
                            new WizardFrameNames[] {    WizardFrameNames.OracleServerResultCacheB,
                                                        WizardFrameNames.UpdateBatch},
                            2,
                            null,
                            null,
                            null);

                // Option 1 stores true; option 2, the default, has a null value and stores
                // nothing.
                AddFrame(   WizardFrameNames.OracleServerResultCacheB,
                            WizardFrameNames.UpdateBatch,
                            2,
                            new object[] {true, null},
                            null,
                            2,
                            "Enable Server Result Cache",
                            null,
                            null);
            }
            else {
                // Routing only: option 1 opens the metadata check boxes, option 2, the default,
                // skips to UpdateBatch.
                AddFrame(   WizardFrameNames.DatabaseMetadata,
                            WizardFrameNames.DatabaseMetadataA,
                            2,
                            new object[] {true, false},
                            new WizardFrameNames[] {    WizardFrameNames.DatabaseMetadataA,
                                                        WizardFrameNames.UpdateBatch},
                            2,
                            null,
                            null,
                            null);

                // Same check-box frame as the Oracle branch, but its successor is UpdateBatch.
                AddFrame(   WizardFrameNames.DatabaseMetadataA,
                            WizardFrameNames.UpdateBatch,
                            0,
                            null,
                            null,
                            0,
                            "Schema Options",
                            DatabaseMetadataOnNext,
                            DatabaseMetadataOnShowFrame);
            }

            // Routing only: option 1 (default) asks the batch size, option 2 skips to Encryption,
            // which for Oracle also skips the batch behaviour frames.
            AddFrame(   WizardFrameNames.UpdateBatch,
                        WizardFrameNames.UpdateBatchSize,
                        2,
                        null,
                        new WizardFrameNames[] {    WizardFrameNames.UpdateBatchSize, WizardFrameNames.Encryption},
                        1,
                        null,
                        null,
                        null);
        }

        /// <summary>
        /// Copies the index of the first checked radio button into SelectedOption; if none is
        /// checked, or the frame has no buttons, the previous value is kept.
        /// </summary>
        private void SetSelectedOption() {
            foreach(RadioButton option in frameOptions) {
                if(option.Checked) {
                    currentFrame.SelectedOption = frameOptions.IndexOf(option);
                    break;
                }
            }
        }

        /// <summary>
        /// Disposes every control in the options box, including the hooks' text boxes and check
        /// boxes, then empties the box and frameOptions so the next frame starts blank.
        /// </summary>
        private void DisposeOptionButtons() {
            foreach(Control button in groupBoxOptions.Controls) {
                button.Dispose();
            }
            groupBoxOptions.Controls.Clear();
            frameOptions.Clear();
        }

        /// <summary>
        /// Renders currentFrame. Layout is suspended while controls are built; then the boxes are
        /// stacked top to bottom, each 15 pixels below the previous one: question, options,
        /// connection keyword (hidden when the frame has none) and description (hidden when empty).
        /// </summary>
        private void PerformaceTuningWizardFramework_ShowFrame(object sender, ShowStepEventArgs e) {
            // The frame title becomes the step's description line.
            StepDescription = currentFrame.FrameTitle;
            groupBoxOptions.SuspendLayout();
            this.SuspendLayout();
            groupBoxConnOption.SuspendLayout();
            groupBoxDescription.SuspendLayout();
            
            // Create all options for the frame
            for(Int32 i=0; i< currentFrame.NumberOfOptions; i++) {
                // Buttons are added to frameOptions in option order, which SetSelectedOption
                // relies on to map a checked button back to its index.
                RadioButton option = new RadioButton();
                frameOptions.Add(option);
                // One-based names radioBtnOption1, radioBtnOption2 and so on; the show hooks find
                // "radioBtnOption4" or "radioBtnOption5" by these names.
                option.AccessibleName = "radioBtnOption" + (i+1).ToString(System.Globalization.CultureInfo.InvariantCulture);
                option.AutoSize = true;
                option.ForeColor = System.Drawing.SystemColors.ControlText;
                // Buttons stack 20 pixels apart inside the box: the third sits at y = 20 + 2 * 20
                // = 60.
                option.Location = new System.Drawing.Point(10, 20 + (i * 20));
                option.Name = option.AccessibleName;
                option.Size = new System.Drawing.Size(543, 17);
                // Tab order starts at 14 and follows option order.
                option.TabIndex = 14 + i;
                option.TabStop = true;
                option.Text = currentFrame.OptionList[i].Text;
                option.UseVisualStyleBackColor = true;
                groupBoxOptions.Controls.Add(option);
            }
            if(frameOptions.Count != 0)
            {
                // Restores the saved or default choice; SelectedOption must be a valid index
                // whenever the frame has options.
                frameOptions[currentFrame.SelectedOption].Checked = true;
            }

            // Method specific to frame to build appearance of objects
            if(currentFrame.MethodOnShow != null) {
                // Runs after the buttons exist because the hooks place their text boxes beside a
                // named button and the check-box hook fills the empty options box.
                currentFrame.MethodOnShow();
            }

            // Set question text
            labelQuestion.Text = currentFrame.FrameQuestion;

            // Set they group box location
            groupBoxOptions.Location = new Point(labelQuestion.Location.X, labelQuestion.Location.Y + labelQuestion.Size.Height + 15);
            // The options box auto-sizes to its children, so layout must run before its Height is
            // used below. Example: a question label at y 4 and 13 high puts the options box at y 4
            // + 13 + 15 = 32.
            groupBoxOptions.ResumeLayout(false);
            groupBoxOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

            // Placed even when it is hidden next, so the description can be positioned from it in
            // the else branch.
            groupBoxConnOption.Location = new Point(groupBoxOptions.Location.X, groupBoxOptions.Location.Y + groupBoxOptions.Height + 15);
            // With no keyword the connection box is hidden and the description moves up to sit
            // directly under the options.
            if(String.IsNullOrEmpty(currentFrame.FrameConnectionOption)) {
                labelConnOption.Visible = false;
                groupBoxConnOption.Visible = false;

                groupBoxDescription.Location = new Point(groupBoxOptions.Location.X, groupBoxOptions.Location.Y + groupBoxOptions.Height + 15);
            }
            else {
                labelConnOption.Text = currentFrame.FrameConnectionOption;
                labelConnOption.Visible = true;
                groupBoxConnOption.Visible = true;

                groupBoxDescription.Location = new Point(groupBoxConnOption.Location.X, groupBoxConnOption.Location.Y + groupBoxConnOption.Height + 15);
            }

            // A missing or empty description resource hides the whole details box.
            if(String.IsNullOrEmpty(currentFrame.FrameDescription)) {
                labelDescription.Visible = false;
                groupBoxDescription.Visible = false;
            }
            else {
                labelDescription.Text = currentFrame.FrameDescription;
                labelDescription.Visible = true;
                groupBoxDescription.Visible = true;
            }

            groupBoxConnOption.ResumeLayout(false);
            groupBoxConnOption.PerformLayout();
            groupBoxDescription.ResumeLayout(false);
            groupBoxDescription.PerformLayout();            
        }

        /// <summary>
        /// MethodOnNext of MultipleDatabases. It re-reads the max from ConnectionPoolSettingsD's
        /// current selection rather than the stored key, so a value raised on an earlier pass does
        /// not stick, then stores the larger of max and any stored min. Example: max 100 and min
        /// 500 store "Max Pool Size" 500. When no max is stored, as on the pooling-off path,
        /// nothing changes.
        /// </summary>
        private Boolean CompareMaxPoolAndMinPool() {
            if(((PerformanceTuningWizard)Wizard).ContainsKey("Max Pool Size")) {
                PerformaceTuningWizardFrame maxPoolFrame = wizardFrames[WizardFrameNames.ConnectionPoolSettingsD] as PerformaceTuningWizardFrame;
                // Option values are boxed ints, so Convert gives the integer back.
                int maxPoolValue = Convert.ToInt32(maxPoolFrame.OptionList[maxPoolFrame.SelectedOption].OptionValue);

                // Without a stored min the plain selection is written back, undoing any earlier
                // raise.
                if(((PerformanceTuningWizard)Wizard).ContainsKey("Min Pool Size")) {
                    Int32 minPoolValue = Convert.ToInt32(((PerformanceTuningWizard)Wizard).GetValue("Min Pool Size"));
                    ((PerformanceTuningWizard)Wizard).AddKey("Max Pool Size", (minPoolValue > maxPoolValue)?minPoolValue:maxPoolValue);
                }
                else {
                    ((PerformanceTuningWizard)Wizard).AddKey("Max Pool Size", maxPoolValue);
                }
            }
            // Never blocks navigation.
            return true;
        }

        /// <summary>
        /// Fetch array size difine as Rows_Per_Batch * Number_Columns * 50
        /// </summary>
        private Boolean OracleSelectStatements1B1OnNext() {
            // Rows per batch come from OracleSelectStatements1B's saved selection, columns from
            // this frame's.
            PerformaceTuningWizardFrame oracleSelectStatements1B2Frame = wizardFrames[WizardFrameNames.OracleSelectStatements1B] as PerformaceTuningWizardFrame;
            // Direct unboxing casts: the values in both frames' tables are int literals.
            Int32 numberOfColumns = (Int32) currentFrame.OptionList[currentFrame.SelectedOption].OptionValue;
            Int32 rowsPerBatch = (Int32) oracleSelectStatements1B2Frame.OptionList[oracleSelectStatements1B2Frame.SelectedOption].OptionValue;

            // Example: 10 columns and 50 rows give 10 * 50 * 50 = 25000.
            Int32 fetchArraySize = (numberOfColumns * rowsPerBatch) * 50;

            Int32 fetchArrayValueToUse;
            // Rounds up to the next of 16000, 32000, 64000, 128000 or 256000; 25000 becomes 32000,
            // and anything above 128000, such as 40 columns by 500 rows (1000000), becomes 256000.
            if(fetchArraySize <= 16000) {
                fetchArrayValueToUse = 16000;
            }
            else if(fetchArraySize <= 32000) {
                fetchArrayValueToUse = 32000;
            }
            else if(fetchArraySize <= 64000) {
                fetchArrayValueToUse = 64000;
            }
            else if(fetchArraySize <= 128000) {
                fetchArrayValueToUse = 128000;
            }
            else {
                fetchArrayValueToUse = 256000;
            }

            ((PerformanceTuningWizard)Wizard).AddKey("Fetch Array Size", fetchArrayValueToUse);

            // The first rows-per-batch option skips the wire protocol questions and goes to
            // OracleServerSettings2; any other goes to OracleSelectStatements1C. This frame has no
            // route table, so OnNext keeps the NextFrame set here.
            if(oracleSelectStatements1B2Frame.SelectedOption == 0) {
                currentFrame.NextFrame = WizardFrameNames.OracleServerSettings2;
            }
            else {
                currentFrame.NextFrame = WizardFrameNames.OracleSelectStatements1C;
            }
            
            return true;
        }

        /// <summary>
        /// Show hook for both SybaseNetworkPacket3A and SqlServerNetworkPacket3A: adds a text box
        /// beside the fifth radio button for a typed packet size, prefilled with any earlier entry
        /// and enabled only while that option is selected. The controls are recreated on every
        /// show, so the handlers attach to new objects each time.
        /// </summary>
        private Boolean SybaseNetworkPacket3AOnShowFrame() {
            // Controls.Find returns an empty array when no such button exists, so [0] needs a
            // frame with at least five options.
            RadioButton optionButton = (RadioButton) groupBoxOptions.Controls.Find("radioBtnOption5", false)[0];
            TextBox optionText = new TextBox();
            optionText.AccessibleName = "txtOptionOthers";
            optionText.Location = new System.Drawing.Point(75, optionButton.Location.Y);
            optionText.Name = optionText.AccessibleName;
            optionText.Size = new System.Drawing.Size(60, 20);
            optionText.TabIndex = 20;
            optionText.TextChanged += new EventHandler(txtOptionOthers_TextChanged);
            // The fifth value holds whatever was typed on an earlier visit, so the entry reappears
            // after Back and Next.
            if(currentFrame.OptionList[4].OptionValue != null) {
                optionText.Text = currentFrame.OptionList[4].OptionValue.ToString();
            }
            // Disabled unless the fifth option is the current choice; the CheckedChanged handler
            // toggles it afterwards.
            optionText.Enabled = (currentFrame.SelectedOption == 4 ? true : false);
            groupBoxOptions.Controls.Add(optionText);

            // Keeps the text box's enabled state in step with the fifth button.
            optionButton.CheckedChanged += new EventHandler(radioBtnOption5_CheckedChanged);
            
            return true;
        }

        /// <summary>
        /// Checks the typed session data unit only when the fifth option is chosen: the text must
        /// parse as an integer from 512 to 32767. A valid entry replaces the raw text OnNext just
        /// stored under the same keyword; otherwise an error box is shown and false keeps the user
        /// on the frame. Example: "8000" stores 8000, "300" and "abc" are rejected.
        /// </summary>
        private Boolean OraclePacketSize3BOnNext() {
            if(currentFrame.SelectedOption == 4) {
                try {
                    // Convert.ToInt32 of a null value gives 0, which fails the range test, so a
                    // never-edited entry is rejected too.
                    Int32 sduSize = Convert.ToInt32(currentFrame.OptionList[4].OptionValue, System.Globalization.CultureInfo.InvariantCulture);
                    if(sduSize >= 512 && sduSize <= 32767) {
                        ((PerformanceTuningWizard)Wizard).AddKey("Session Data Unit", sduSize);
                        return true;
                    }
                }
                catch(FormatException) {
                }
                catch(OverflowException) {
                }
                // Reached for text that does not parse, overflows Int32 or is out of range.
                MessageBox.Show(Wizard, Resources.Invalid_Session_Data_Unit, Resources.Session_Data_Unit_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Show hook of OraclePacketSize3B: a text box beside the fifth radio button for a typed
        /// size, prefilled from the saved value and enabled only while that option is selected.
        /// </summary>
        private Boolean OraclePacketSize3BOnShowFrame() {
            RadioButton optionButton = (RadioButton) groupBoxOptions.Controls.Find("radioBtnOption5", false)[0];
            TextBox optionText = new TextBox();
            optionText.AccessibleName = "oraclePacketSize3BTxtOptionOthers";
            optionText.Location = new System.Drawing.Point(75, optionButton.Location.Y);
            optionText.Name = optionText.AccessibleName;
            optionText.Size = new System.Drawing.Size(60, 20);
            optionText.TabIndex = 20;
            // Every keystroke is copied into the fifth option's value.
            optionText.TextChanged += new EventHandler(OraclePacketSize3BTxtOptionOthers_TextChanged);
            if(currentFrame.OptionList[4].OptionValue != null) {
                optionText.Text = currentFrame.OptionList[4].OptionValue.ToString();
            }
            // Enabled only if the fifth option is the saved choice.
            optionText.Enabled = (currentFrame.SelectedOption == 4 ? true : false);
            groupBoxOptions.Controls.Add(optionText);
                                    
            optionButton.CheckedChanged += new EventHandler(OraclePacketSize3BRadioBtnOption4_CheckedChanged);
            
            return true;
        }
        
        /// <summary>
        /// Stores the raw text, not a number; OraclePacketSize3BOnNext parses it, and the frame
        /// keeps it for the next visit.
        /// </summary>
        private void OraclePacketSize3BTxtOptionOthers_TextChanged(object sender, EventArgs e) {
            currentFrame.OptionList[4].OptionValue = ((TextBox)sender).Text;
        }

        /// <summary>
        /// Attached to the fifth radio button; enables the size text box only while that button is
        /// checked.
        /// </summary>
        private void OraclePacketSize3BRadioBtnOption4_CheckedChanged(object sender, EventArgs e) {
            TextBox optionText = (TextBox) groupBoxOptions.Controls.Find("oraclePacketSize3BTxtOptionOthers", false)[0];
            if(((RadioButton) sender).Checked) {
                optionText.Enabled = true;
            }
            else {
                optionText.Enabled = false;
            }
        }
        
        /// <summary>
        /// Checks the typed fourth option only when it is chosen: any non-negative integer is
        /// stored as "Max Statement Cache Size". A never-edited null value converts to 0 and is
        /// accepted; text that does not parse, overflows Int32 or is negative shows an error and
        /// keeps the frame.
        /// </summary>
        private Boolean StatementCaching4AOnNext() {
            if(currentFrame.SelectedOption == 3) {
                try {
                    // InvariantCulture fixes how the digits are read regardless of the user's
                    // locale.
                    Int32 value = Convert.ToInt32(currentFrame.OptionList[3].OptionValue, System.Globalization.CultureInfo.InvariantCulture);
                    if(value >= 0) {
                        ((PerformanceTuningWizard)Wizard).AddKey("Max Statement Cache Size", value);
                        return true;
                    }
                }
                catch(FormatException) {
                }
                catch(OverflowException) {
                }
                MessageBox.Show(Wizard, Resources.Invalid_Max_Statement_Cache_Size, Resources.Max_Statement_Cache_Size_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Show hook of StatementCaching4A: a text box beside the fourth radio button for a typed
        /// cache size, prefilled from the saved value and enabled only while that option is
        /// selected.
        /// </summary>
        private Boolean StatementCaching4AOnShowFrame() {
            // Needs at least four radio buttons; StatementCaching4A has exactly four.
            RadioButton optionButton = (RadioButton) groupBoxOptions.Controls.Find("radioBtnOption4", false)[0];
            TextBox optionText = new TextBox();
            optionText.AccessibleName = "statementCache4ATxtOptionOthers";
            optionText.Location = new System.Drawing.Point(75, optionButton.Location.Y);
            optionText.Name = optionText.AccessibleName;
            optionText.Size = new System.Drawing.Size(60, 20);
            optionText.TabIndex = 20;
            optionText.TextChanged += new EventHandler(StatementCache4ATxtOptionOthers_TextChanged);
            if(currentFrame.OptionList[3].OptionValue != null) {
                optionText.Text = currentFrame.OptionList[3].OptionValue.ToString();
            }
            optionText.Enabled = (currentFrame.SelectedOption == 3 ? true : false);
            groupBoxOptions.Controls.Add(optionText);
                                    
            optionButton.CheckedChanged += new EventHandler(StatementCache4ARadioBtnOption4_CheckedChanged);
            
            return true;
        }
        
        /// <summary>
        /// Stores the raw text in the fourth option; StatementCaching4AOnNext parses it.
        /// </summary>
        private void StatementCache4ATxtOptionOthers_TextChanged(object sender, EventArgs e) {
            currentFrame.OptionList[3].OptionValue = ((TextBox)sender).Text;
        }

        /// <summary>
        /// Enables the cache-size text box only while the fourth button is checked.
        /// </summary>
        private void StatementCache4ARadioBtnOption4_CheckedChanged(object sender, EventArgs e) {
            TextBox optionText = (TextBox) groupBoxOptions.Controls.Find("statementCache4ATxtOptionOthers", false)[0];
            if(((RadioButton) sender).Checked) {
                optionText.Enabled = true;
            }
            else {
                optionText.Enabled = false;
            }
        }

        /// <summary>
        /// Hook of DatabaseMetadataA. Packs the checked boxes into one byte, one bit per box, then
        /// stores a single set bit under its name and any combination as the hex string from
        /// Utilities.GetHexString; nothing checked removes the key. Boxes not created for the
        /// current provider are not found and count as unchecked, and the All and None boxes add no
        /// bits. Example: description and synonyms checked give 0x01 | 0x02 = 0x03, stored as a hex
        /// string.
        /// </summary>
        private Boolean DatabaseMetadataOnNext() {
            // A byte is enough because eight flags are used, 0x01 to 0x80.
            byte schemaOptions  = 0;

            if(IsOptionValueChecked("cbxShowDescription")) {
                schemaOptions |= 0x01;
            }
            if(IsOptionValueChecked("cbxIncludeSynonyms")) {
                schemaOptions |= 0x02;
            }
            if(IsOptionValueChecked("cbxColumnDefaults")) {
                schemaOptions |= 0x04;
            }
            if(IsOptionValueChecked("cbxParameterDefaults")) {
                schemaOptions |= 0x08;
            }
            if(IsOptionValueChecked("cbxParameterDirections")) {
                schemaOptions |= 0x10;
            }
            if(IsOptionValueChecked("cbxProcedureDefinition")) {
                schemaOptions |= 0x20;
            }
            if(IsOptionValueChecked("cbxShowViewDefinition")) {
                schemaOptions |= 0x40;
            }
            if(IsOptionValueChecked("cbxIgnorePermissions")) {
                schemaOptions |= 0x80;
            }

            // Zero means nothing is selected, so the key is removed below rather than stored as 0.
            if(schemaOptions!= 0) {
                // Add friendly names
                switch(schemaOptions) {
                    case 0x01:  // Value 1
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowDescriptions");
                        break;
                    case 0x02:  // Value 2
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "IncludeSynonyms");
                        break;
                    case 0x04:  // Value 4
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowColumnDefaults");
                        break;
                    case 0x08:  // Value 8
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowParameterDefaults");
                        break;
                    case 0x10:  // Value 16
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "FixParameterDirections");
                        break;
                    case 0x20:  // Value 32
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowProcedureDefinitions");
                        break;
                    case 0x40:  // Value 64
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowViewDefinitions");
                        break;
                    case 0x80:  // Value 128
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", "ShowObjectsIgnoringPermissions");
                        break;
                    // More than one bit set, for example 0x03; DatabaseMetadataOnShowFrame reads
                    // this form back through Utilities.GetHexStringToByte.
                    default:
                        ((PerformanceTuningWizard)Wizard).AddKey("Schema Options", Utilities.GetHexString(schemaOptions));
                        break;
                }
            }
            else {
                ((PerformanceTuningWizard)Wizard).RemoveKey("Schema Options");
            }

            return true;
        }

        /// <summary>
        /// True only when a CheckBox with that Name exists directly in the options box and is fully
        /// Checked; a missing control or another control type gives false.
        /// </summary>
        private bool IsOptionValueChecked(string name)
        {
            Control[] controls = groupBoxOptions.Controls.Find(name, false);
            if(controls != null && 0 < controls.Length)
            {
                CheckBox cb = controls[0] as CheckBox;
                if(cb != null)
                {
                    return cb.CheckState == CheckState.Checked;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the metadata check boxes for the current provider and restores them from any
        /// stored "Schema Options" value. DB2 and Oracle get description, synonyms and column
        /// defaults; Sybase gets parameter directions; every provider gets procedure and view
        /// definitions; DB2 also gets ignore permissions; All and None come last, each row 20
        /// pixels below the one before. SQL Server therefore shows only procedure, view, All and
        /// None.
        /// </summary>
        private Boolean DatabaseMetadataOnShowFrame() {
            byte schemaOptions = 0;
            // The stored value is either one name written by DatabaseMetadataOnNext or a hex
            // string for a combination.
            if(((PerformanceTuningWizard)Wizard).ContainsKey("Schema Options"))
            {
                string value = ((PerformanceTuningWizard)Wizard).GetValue("Schema Options").ToString();
                try {
                    // A name is tried first; anything Enum.Parse rejects, such as a hex string,
                    // falls back to Utilities.GetHexStringToByte.
                    schemaOptions = (byte)Enum.Parse(typeof(SchemaOptions), value);
                } catch {
                    schemaOptions = Utilities.GetHexStringToByte(value);
                }
            }

            // Vertical position of each checkbox
            Int32 checkboxVerticalPosition = 20;

            // This option is valid for DB2 and Oracle
            if(currentProviderType == ProviderType.Db2 || currentProviderType == ProviderType.Oracle) {
                // Show design time descriptions
                CheckBox cbxShowDescription = new CheckBox();
                cbxShowDescription.AccessibleName = "cbxShowDescription";
                cbxShowDescription.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
                cbxShowDescription.Name = cbxShowDescription.AccessibleName;
                cbxShowDescription.Size = new System.Drawing.Size(350, 20);
                cbxShowDescription.TabIndex = 20;
                cbxShowDescription.Text = Resources.DatabaseMetadataA_ShowDescription;
                cbxShowDescription.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
                groupBoxOptions.Controls.Add(cbxShowDescription);
                checkboxVerticalPosition += 20;

                // Include synonyms
                CheckBox cbxIncludeSynonyms = new CheckBox();
                cbxIncludeSynonyms.AccessibleName = "cbxIncludeSynonyms";
                cbxIncludeSynonyms.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
                cbxIncludeSynonyms.Name = cbxIncludeSynonyms.AccessibleName;
                cbxIncludeSynonyms.Size = new System.Drawing.Size(350, 20);
                cbxIncludeSynonyms.TabIndex = 20;
                cbxIncludeSynonyms.Text = Resources.DatabaseMetadataA_IncludeSynonyms;
                cbxIncludeSynonyms.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
                groupBoxOptions.Controls.Add(cbxIncludeSynonyms);
                checkboxVerticalPosition += 20;
                        
                // Include column defaults
                CheckBox cbxColumnDefaults = new CheckBox();
                cbxColumnDefaults.AccessibleName = "cbxColumnDefaults";
                cbxColumnDefaults.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
                cbxColumnDefaults.Name = cbxColumnDefaults.AccessibleName;
                cbxColumnDefaults.Size = new System.Drawing.Size(350, 20);
                cbxColumnDefaults.TabIndex = 20;
                cbxColumnDefaults.Text = Resources.DatabaseMetadataA_DefaultColumnValues;
                cbxColumnDefaults.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
                groupBoxOptions.Controls.Add(cbxColumnDefaults);
                checkboxVerticalPosition += 20;
            }

            // This option is valid for Sybase
            if(currentProviderType == ProviderType.Sybase) {
                // Fix parameter directions
                CheckBox cbxParameterDirections = new CheckBox();
                cbxParameterDirections.AccessibleName = "cbxParameterDirections";
                cbxParameterDirections.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
                cbxParameterDirections.Name = cbxParameterDirections.AccessibleName;
                cbxParameterDirections.Size = new System.Drawing.Size(350, 20);
                cbxParameterDirections.TabIndex = 20;
                cbxParameterDirections.Text = Resources.DatabaseMetadataA_ParameterDirection;
                cbxParameterDirections.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
                groupBoxOptions.Controls.Add(cbxParameterDirections);
                checkboxVerticalPosition += 20;
            }

            // Show procedure definitions
            CheckBox cbxProcedureDefinition = new CheckBox();
            cbxProcedureDefinition.AccessibleName = "cbxProcedureDefinition";
            cbxProcedureDefinition.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
            cbxProcedureDefinition.Name = cbxProcedureDefinition.AccessibleName;
            cbxProcedureDefinition.Size = new System.Drawing.Size(350, 20);
            cbxProcedureDefinition.TabIndex = 20;
            cbxProcedureDefinition.Text = Resources.DatabaseMetadataA_ProcedureDefinition;
            cbxProcedureDefinition.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
            groupBoxOptions.Controls.Add(cbxProcedureDefinition);
            checkboxVerticalPosition += 20;
      
            // Show view definitions
            CheckBox cbxShowViewDefinition = new CheckBox();
            cbxShowViewDefinition.AccessibleName = "cbxShowViewDefinition";
            cbxShowViewDefinition.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
            cbxShowViewDefinition.Name = cbxShowViewDefinition.AccessibleName;
            cbxShowViewDefinition.Size = new System.Drawing.Size(350, 20);
            cbxShowViewDefinition.TabIndex = 20;
            cbxShowViewDefinition.Text = Resources.DatabaseMetadataA_ViewDefinition;
            cbxShowViewDefinition.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
            groupBoxOptions.Controls.Add(cbxShowViewDefinition);
            checkboxVerticalPosition += 20;

            // This option is valid for DB2
            if(currentProviderType == ProviderType.Db2) {
                // Ignore permissions
                CheckBox cbxIgnorePermissions = new CheckBox();
                cbxIgnorePermissions.AccessibleName = "cbxIgnorePermissions";
                cbxIgnorePermissions.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
                cbxIgnorePermissions.Name = cbxIgnorePermissions.AccessibleName;
                cbxIgnorePermissions.Size = new System.Drawing.Size(350, 20);
                cbxIgnorePermissions.TabIndex = 20;
                cbxIgnorePermissions.Text = Resources.DatabaseMetadataA_IgnorePermissions;
                cbxIgnorePermissions.CheckStateChanged += new EventHandler(DatabaseMetadata_CheckStateChanged);
                groupBoxOptions.Controls.Add(cbxIgnorePermissions);
                checkboxVerticalPosition += 20;
            }

            // Show all options
            CheckBox cbxShowAll = new CheckBox();
            cbxShowAll.AccessibleName = "cbxShowAll";
            cbxShowAll.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
            cbxShowAll.Name = cbxShowAll.AccessibleName;
            cbxShowAll.Size = new System.Drawing.Size(350, 20);
            cbxShowAll.TabIndex = 20;
            cbxShowAll.Text = Resources.DatabaseMetadataA_All;
            cbxShowAll.CheckStateChanged += new EventHandler(showAll_CheckStateChanged);
            groupBoxOptions.Controls.Add(cbxShowAll);
            checkboxVerticalPosition += 20;

            // Show none
            CheckBox cbcShowNone = new CheckBox();
            cbcShowNone.AccessibleName = "cbxShowNone";
            cbcShowNone.Location = new System.Drawing.Point(10, checkboxVerticalPosition);
            cbcShowNone.Name = cbcShowNone.AccessibleName;
            cbcShowNone.Size = new System.Drawing.Size(350, 20);
            cbcShowNone.TabIndex = 20;
            cbcShowNone.CheckStateChanged += new EventHandler(showNone_CheckStateChanged);
            cbcShowNone.Text = Resources.DatabaseMetadataA_None;
            groupBoxOptions.Controls.Add(cbcShowNone);

            // The key is removed while the boxes are restored; DatabaseMetadataOnNext writes it
            // again from the boxes on Next. Each box set to checked fires
            // DatabaseMetadata_CheckStateChanged, which clears None, and names not created for
            // this provider are skipped by FindAndSetCheckBox.
            if(schemaOptions != 0) {
                ((PerformanceTuningWizard)Wizard).RemoveKey("Schema Options");
                FindAndSetCheckBox("cbxShowDescription", (schemaOptions & 0x01) == 0x01);
                FindAndSetCheckBox("cbxIncludeSynonyms", (schemaOptions & 0x02) == 0x02);
                FindAndSetCheckBox("cbxColumnDefaults", (schemaOptions & 0x04) == 0x04);
                FindAndSetCheckBox("cbxParameterDefaults", (schemaOptions & 0x08) == 0x08);
                FindAndSetCheckBox("cbxParameterDirections", (schemaOptions & 0x10) == 0x10);
                FindAndSetCheckBox("cbxProcedureDefinition", (schemaOptions & 0x20) == 0x20);
                FindAndSetCheckBox("cbxShowViewDefinition", (schemaOptions & 0x40) == 0x40);
                FindAndSetCheckBox("cbxIgnorePermissions", (schemaOptions & 0x80) == 0x80);
            }
            else {
                // With nothing stored, or a stored value of zero, None starts checked; its handler
                // then clears the other boxes, which are already clear.
                FindAndSetCheckBox("cbxShowNone", true);
            }

            return true;
        }

        /// <summary>
        /// Sets a check box by Name if it exists directly in the options box and does nothing
        /// otherwise, which lets the handlers list every name regardless of which boxes the
        /// provider shows.
        /// </summary>
        private void FindAndSetCheckBox(string name, bool value)
        {
            Control[] controls = groupBoxOptions.Controls.Find(name, false);
            if(controls != null && 0 < controls.Length)
            {
                CheckBox cb = controls[0] as CheckBox;
                if(cb != null)
                {
                    cb.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
                }
            }
        }

        /// <summary>
        /// Attached to each individual box; keeps All and None consistent: checking any box clears
        /// None, clearing any box clears All. Example: with All checked, unchecking view
        /// definitions unchecks All and leaves the others checked.
        /// </summary>
        private void DatabaseMetadata_CheckStateChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if(cb != null && cb.CheckState==CheckState.Checked)
            {
                FindAndSetCheckBox("cbxShowNone", false);
            }
            else
            {
                FindAndSetCheckBox("cbxShowAll", false);
            }
        }

        /// <summary>
        /// Checking All checks every individual box present and clears None; each box it checks
        /// also fires DatabaseMetadata_CheckStateChanged. Unchecking All changes nothing else.
        /// </summary>
        private void showAll_CheckStateChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if(cb != null && cb.CheckState==CheckState.Checked)
            {
                FindAndSetCheckBox("cbxShowDescription", true);
                FindAndSetCheckBox("cbxIncludeSynonyms", true);
                FindAndSetCheckBox("cbxColumnDefaults", true);
                FindAndSetCheckBox("cbxParameterDirections", true);
                FindAndSetCheckBox("cbxProcedureDefinition", true);
                FindAndSetCheckBox("cbxShowViewDefinition", true);
                FindAndSetCheckBox("cbxIgnorePermissions", true);
                FindAndSetCheckBox("cbxShowNone", false);
            }
        }

        /// <summary>
        /// Checking None clears every individual box and All; each cleared box fires
        /// DatabaseMetadata_CheckStateChanged, which also clears All. Unchecking None changes
        /// nothing else.
        /// </summary>
        private void showNone_CheckStateChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;
            if(cb != null && cb.CheckState==CheckState.Checked)
            {
                FindAndSetCheckBox("cbxShowDescription", false);
                FindAndSetCheckBox("cbxIncludeSynonyms", false);
                FindAndSetCheckBox("cbxColumnDefaults", false);
                FindAndSetCheckBox("cbxParameterDirections", false);
                FindAndSetCheckBox("cbxProcedureDefinition", false);
                FindAndSetCheckBox("cbxShowViewDefinition", false);
                FindAndSetCheckBox("cbxIgnorePermissions", false);
                FindAndSetCheckBox("cbxShowAll", false);
            }
        }

        /// <summary>
        /// Enables the typed packet-size text box only while the fifth radio button is checked.
        /// </summary>
        private void radioBtnOption5_CheckedChanged(object sender, EventArgs e) {
            TextBox optionText = (TextBox) groupBoxOptions.Controls.Find("txtOptionOthers", false)[0];
            if(((RadioButton) sender).Checked) {
                optionText.Enabled = true;
            }
            else {
                optionText.Enabled = false;
            }
        }
        
        /// <summary>
        /// Checks the typed fifth option only when it is chosen: the text must parse as an unsigned
        /// integer no larger than 32768, and it is stored in units of 512. The preset options are
        /// stored by OnNext as listed and are not converted here. Invalid entries show an error and
        /// keep the frame.
        /// </summary>
        private Boolean SybaseNetworkPacket3AOnNext() {
            if(currentFrame.SelectedOption == 4) {
                try {
                    // A never-edited null value converts to 0, which passes and stores 0; negative
                    // or non-numeric text throws and is reported below.
                    UInt32 packetSize = Convert.ToUInt32(currentFrame.OptionList[4].OptionValue, System.Globalization.CultureInfo.InvariantCulture);
                    if(packetSize >= 0 && packetSize <= 32768) {
                        // Adding 256 before the integer division rounds to the nearest multiple of
                        // 512, halves rounding up: 1000 gives 1256 / 512 = 2, 768 gives 2, 32768
                        // gives 64.
                        UInt32 driverValue = (packetSize + 256) / 512;
                        ((PerformanceTuningWizard)Wizard).AddKey("Packet Size", driverValue);
                        return true;
                    }
                }
                catch(FormatException) {
                }
                catch(OverflowException) {
                }
                MessageBox.Show(Wizard, Resources.Invalid_Packet_Size, Resources.Invalid_Packet_Size_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the raw text in the fifth option; SybaseNetworkPacket3AOnNext parses it.
        /// </summary>
        private void txtOptionOthers_TextChanged(object sender, EventArgs e) {
            currentFrame.OptionList[4].OptionValue = ((TextBox)sender).Text;
        }
        
        /// <summary>
        /// Marks the link visited so its colour changes, then opens the address held in the clicked
        /// link's LinkData.
        /// </summary>
        private void LinkLabelSupportMatrix_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Change the color of the link text by setting LinkVisited
            ((LinkLabel)sender).Links[0].Visited = true;

            // Display the appropriate link based on the value of the LinkData property of the Link object.
            string target = e.Link.LinkData as string;

            // Process.Start hands the string to the shell, which opens it in the default handler.
            if(target != null) {
                Process.Start(target);
            }
        }

        /// <summary>
        /// Hook of SybaseBufferSize4: index 1 is the answer that skips the buffer-size list, so a
        /// fixed "Fetch Buffer Size" of 1024 is stored in its place.
        /// </summary>
        private Boolean SybaseBufferSize4OnNext() {
            // If arrays is selected turn on fetch buffers
            if(currentFrame.SelectedOption == 1) {
                ((PerformanceTuningWizard)Wizard).AddKey("Fetch Buffer Size", 1024);
            }
            return true;
        }

        /// <summary>
        /// Disposes the designer container when disposing; the base call then disposes the control
        /// tree, including any option controls still in groupBoxOptions.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The options, connection-option and description boxes auto-size with
        /// GrowAndShrink, which the ShowStep handler relies on when it stacks them by Height; the
        /// positions set here are only starting points that the handler moves on every show. The
        /// ShowStep event is wired here to PerformaceTuningWizardFramework_ShowFrame.
        /// </summary>
        private void InitializeComponent() {
            this.groupBoxOptions = new System.Windows.Forms.GroupBox();
            this.labelQuestion = new System.Windows.Forms.Label();
            this.groupBoxDescription = new System.Windows.Forms.GroupBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelConnOption = new System.Windows.Forms.Label();
            this.groupBoxConnOption = new System.Windows.Forms.GroupBox();
            this.groupBoxDescription.SuspendLayout();
            this.groupBoxConnOption.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Size = new System.Drawing.Size(584, 72);
            this.StepTitle = Resources.PTW_Title;
            // 
            // groupBoxOptions
            // 
            this.groupBoxOptions.AccessibleName = "groupBoxOptions";
            this.groupBoxOptions.AutoSize = true;
            this.groupBoxOptions.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxOptions.BackColor = System.Drawing.SystemColors.Control;
            this.groupBoxOptions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBoxOptions.Location = new System.Drawing.Point(44, 50);
            this.groupBoxOptions.MinimumSize = new System.Drawing.Size(573, 20);
            this.groupBoxOptions.Name = "groupBoxOptions";
            this.groupBoxOptions.Size = new System.Drawing.Size(573, 20);
            this.groupBoxOptions.TabIndex = 14;
            this.groupBoxOptions.TabStop = false;
            // 
            // labelQuestion
            // 
            this.labelQuestion.AccessibleName = "labelQuestion";
            this.labelQuestion.AutoEllipsis = true;
            this.labelQuestion.AutoSize = true;
            this.labelQuestion.BackColor = System.Drawing.SystemColors.Control;
            this.labelQuestion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelQuestion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelQuestion.Location = new System.Drawing.Point(44, 4);
            this.labelQuestion.MaximumSize = new System.Drawing.Size(573, 80);
            this.labelQuestion.MinimumSize = new System.Drawing.Size(573, 0);
            this.labelQuestion.Name = "labelQuestion";
            this.labelQuestion.Size = new System.Drawing.Size(573, 13);
            this.labelQuestion.TabIndex = 22;
            this.labelQuestion.Text = "This is where the question is displayed";
            // 
            // groupBoxDescription
            // 
            this.groupBoxDescription.AccessibleName = "groupBoxDescription";
            this.groupBoxDescription.AutoSize = true;
            this.groupBoxDescription.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxDescription.Controls.Add(this.labelDescription);
            this.groupBoxDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBoxDescription.Location = new System.Drawing.Point(44, 150);
            this.groupBoxDescription.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.groupBoxDescription.MinimumSize = new System.Drawing.Size(573, 0);
            this.groupBoxDescription.Name = "groupBoxDescription";
            this.groupBoxDescription.Padding = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.groupBoxDescription.Size = new System.Drawing.Size(573, 51);
            this.groupBoxDescription.TabIndex = 24;
            this.groupBoxDescription.TabStop = false;
            this.groupBoxDescription.Text = Resources.PerformanceWizardFramework_Details;
            // 
            // labelDescription
            // 
            this.labelDescription.AccessibleDescription = "labelDescription";
            this.labelDescription.AutoSize = true;
            this.labelDescription.BackColor = System.Drawing.SystemColors.Control;
            this.labelDescription.Location = new System.Drawing.Point(6, 17);
            this.labelDescription.Margin = new System.Windows.Forms.Padding(3);
            this.labelDescription.MaximumSize = new System.Drawing.Size(561, 150);
            this.labelDescription.MinimumSize = new System.Drawing.Size(561, 10);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Padding = new System.Windows.Forms.Padding(2);
            this.labelDescription.Size = new System.Drawing.Size(561, 17);
            this.labelDescription.TabIndex = 22;
            this.labelDescription.Text = "This is where description is displayed";
            // 
            // labelConnOption
            // 
            this.labelConnOption.AccessibleDescription = "labelConnOption";
            this.labelConnOption.AutoSize = true;
            this.labelConnOption.BackColor = System.Drawing.SystemColors.Control;
            this.labelConnOption.Location = new System.Drawing.Point(3, 16);
            this.labelConnOption.Margin = new System.Windows.Forms.Padding(0);
            this.labelConnOption.MaximumSize = new System.Drawing.Size(561, 150);
            this.labelConnOption.MinimumSize = new System.Drawing.Size(561, 10);
            this.labelConnOption.Name = "labelConnOption";
            this.labelConnOption.Size = new System.Drawing.Size(561, 13);
            this.labelConnOption.TabIndex = 22;
            this.labelConnOption.Text = "This is where connection option goes";
            // 
            // groupBoxConnOption
            // 
            this.groupBoxConnOption.AccessibleName = "groupBoxConnOption";
            this.groupBoxConnOption.AutoSize = true;
            this.groupBoxConnOption.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxConnOption.Controls.Add(this.labelConnOption);
            this.groupBoxConnOption.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBoxConnOption.Location = new System.Drawing.Point(44, 83);
            this.groupBoxConnOption.Margin = new System.Windows.Forms.Padding(0);
            this.groupBoxConnOption.MinimumSize = new System.Drawing.Size(573, 0);
            this.groupBoxConnOption.Name = "groupBoxConnOption";
            this.groupBoxConnOption.Padding = new System.Windows.Forms.Padding(0);
            this.groupBoxConnOption.Size = new System.Drawing.Size(573, 42);
            this.groupBoxConnOption.TabIndex = 25;
            this.groupBoxConnOption.TabStop = false;
            this.groupBoxConnOption.Text = Resources.PerformanceWizardFramework_ConnStrOption;
            // 
            // PerformaceTuningWizardFramework
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.groupBoxConnOption);
            this.Controls.Add(this.groupBoxDescription);
            this.Controls.Add(this.labelQuestion);
            this.Controls.Add(this.groupBoxOptions);
            this.ForeColor = System.Drawing.Color.White;
            this.Size = new System.Drawing.Size(600, 320);
            this.StepTitle = Resources.PTW_Title;
            this.ShowStep += new ShowStepEventHandler(this.PerformaceTuningWizardFramework_ShowFrame);
            this.Controls.SetChildIndex(this.groupBoxOptions, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.Controls.SetChildIndex(this.labelQuestion, 0);
            this.Controls.SetChildIndex(this.groupBoxDescription, 0);
            this.Controls.SetChildIndex(this.groupBoxConnOption, 0);
            this.groupBoxDescription.ResumeLayout(false);
            this.groupBoxDescription.PerformLayout();
            this.groupBoxConnOption.ResumeLayout(false);
            this.groupBoxConnOption.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
