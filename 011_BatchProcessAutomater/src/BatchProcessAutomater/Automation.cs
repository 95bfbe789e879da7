/*
 * Batch-processes images by driving the host application's internal members. It creates and shows
 * the main form, then walks every file in the input directory that matches the filter. Each file
 * is opened, run through the loaded script via ScriptEffectProxy, saved under the same name in the
 * output directory, and closed. Open, the effect run, SaveAs and Close all act on the active
 * document workspace, so they must run in that order for each file.
 */
using System;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using pyrochild.effects.scriptlab;

namespace BatchProcessAutomater
{
    class Automation
    {
        /// <summary>
        /// Source assembly for looking up internal types by their simple name, such as MainForm and
        /// CloseWorkspaceAction.
        /// </summary>
        public static System.Reflection.Assembly pdnAssembly = typeof(PaintDotNet.SelectionCombineModeExtensions).Assembly;
       
        public static void RunProcess(string input, string output, string fileFilter, string imageEffects)
        {
            // The argument array holds one empty string[], so the constructor taking a single
            // string[] is the one chosen.
            var MainForm = (Form)ReflectionExtension.Construct(pdnAssembly, "MainForm", new object[] { new string[] { } });

            // Show returns at once, so the batch runs straight away on the calling thread.
            MainForm.Show();


            BulkProcess(MainForm, input, output, fileFilter, imageEffects);
        }

        private static void BulkProcess(object mainForm, string input, string output, string fileFilter, string ScriptPath)
        {

            try
            {
                // Private field chain down to the effects menu; a missing name throws, and the
                // catch below ends the batch.
                var appWorkspace = mainForm.GetField("appWorkspace");
                var toolBar = appWorkspace.GetField("toolBar");
                var mainMenu = toolBar.GetField("mainMenu");
                var effectsMenu = mainMenu.GetField("effectsMenu");


                DirectoryInfo inputDir = new DirectoryInfo(input);
                // With no matching files the loop below never runs.
                var FileList = inputDir.GetFiles(fileFilter);

                ConfigDialog cd = new ConfigDialog();
                cd.RunMethod("LoadFile", ScriptPath);

                ConfigToken ct = new ConfigToken();
                ct.script = (ScriptLabScript)cd.GetField("sls");
                ct.effects = cd.AvailableEffects;

                // Static, so it stays set after this method returns and is read by every
                // ScriptEffectProxy the menu creates.
                ScriptEffectProxy.OverrideEffectToken = ct;

                for (int i = 0; i < FileList.Length; i++)
                {
                    
                    Open(appWorkspace, FileList[i].FullName); //open a new document
                    
                    effectsMenu.RunMethod("RunEffect", typeof(ScriptEffectProxy));

                    // The input's name and extension are kept, even though the data written is
                    // JPEG.
                    string OutputFileName = Path.Combine(output, FileList[i].Name);

                    SaveAs(appWorkspace, OutputFileName);

                    Close(appWorkspace);

                }
            }
            catch (Exception ex)
            {
                // One failure stops all remaining files; outputs already saved stay in place.
                MessageBox.Show(ex.ToString(), "Batch process stopped", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void Open(object appWorkspace, string FileName)
        {
            
            // The single string[] is wrapped in an object[], so the method is matched on one
            // string[] parameter.
            appWorkspace.RunMethod("OpenFilesInNewWorkspace", new object[1] { new string[1] { FileName } });

        }

        private static void Close(object appWorkspace)
        {           
            var documentWorkspace = appWorkspace.GetField("activeDocumentWorkspace");
            var act = ReflectionExtension.Construct(pdnAssembly, "CloseWorkspaceAction", documentWorkspace );
            appWorkspace.RunMethod("PerformAction", act);

        }

        private static void SaveAs(object appWorkspace, string FileName)
        {
            var documentWorkspace = appWorkspace.GetField("activeDocumentWorkspace");
                        

            // Stores the target path and the NoDialogJPEG file type in the active workspace before
            // DoSave runs.
            documentWorkspace.SetField("filePath",FileName);            
            documentWorkspace.SetField("fileType",new NoDialogJPEG());
            documentWorkspace.RunMethod("DoSave", false);
        }
        
    }
}
