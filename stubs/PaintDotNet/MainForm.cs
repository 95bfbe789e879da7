// Stand-in for the host's main window, in its plainest form: the window the host's message
// loop runs while effects render on another thread, and that plug-ins look up by its name
// ("MainForm") to show their own windows on its thread. Behind it, the workspace of open
// documents that a program driving the host reaches by its private fields: the effects menu
// runs an effect on the active document, a document workspace saves through its file type, and
// the close action closes it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace PaintDotNet
{
    public class MainForm : Form
    {
        private AppWorkspace appWorkspace = new AppWorkspace();

        public MainForm()
            : this(new string[0])
        {
        }

        public MainForm(string[] args)
        {
            Name = "MainForm";
            Text = "Image editor (host stand-in)";
            ClientSize = new Size(400, 300);
            StartPosition = FormStartPosition.WindowsDefaultLocation;
        }
    }

    /// <summary>The open documents, one of them active.</summary>
    public class AppWorkspace
    {
        private readonly List<DocumentWorkspace> documentWorkspaces = new List<DocumentWorkspace>();
        private DocumentWorkspace activeDocumentWorkspace;
        private HostToolBar toolBar;

        public AppWorkspace()
        {
            toolBar = new HostToolBar(this);
        }

        public DocumentWorkspace ActiveDocumentWorkspace { get { return activeDocumentWorkspace; } }

        /// <summary>Opens each image (PNG, JPEG, BMP, GIF) as a new document, the last one active.</summary>
        public void OpenFilesInNewWorkspace(string[] fileNames)
        {
            foreach (string fileName in fileNames)
            {
                Document document;
                using (Bitmap bitmap = new Bitmap(fileName))
                {
                    document = Document.FromImage(bitmap);
                }
                DocumentWorkspace workspace = new DocumentWorkspace(document, fileName);
                documentWorkspaces.Add(workspace);
                activeDocumentWorkspace = workspace;
            }
        }

        public void PerformAction(AppWorkspaceAction action)
        {
            action.PerformAction(this);
        }

        internal void CloseWorkspace(DocumentWorkspace workspace)
        {
            documentWorkspaces.Remove(workspace);
            workspace.Document.Dispose();
            activeDocumentWorkspace = documentWorkspaces.LastOrDefault();
        }
    }

    public class HostToolBar
    {
        private HostMainMenu mainMenu;

        public HostToolBar(AppWorkspace appWorkspace)
        {
            mainMenu = new HostMainMenu(appWorkspace);
        }
    }

    public class HostMainMenu
    {
        private EffectsMenu effectsMenu;

        public HostMainMenu(AppWorkspace appWorkspace)
        {
            effectsMenu = new EffectsMenu(appWorkspace);
        }
    }

    /// <summary>Runs an effect on the active document's top layer, as its menu item does.</summary>
    public class EffectsMenu
    {
        private readonly AppWorkspace appWorkspace;

        public EffectsMenu(AppWorkspace appWorkspace)
        {
            this.appWorkspace = appWorkspace;
        }

        public void RunEffect(Type effectType)
        {
            Document document = appWorkspace.ActiveDocumentWorkspace.Document;
            BitmapLayer layer = (BitmapLayer)document.Layers[document.Layers.Count - 1];
            using (Effects.Effect effect = (Effects.Effect)Activator.CreateInstance(effectType))
            using (Surface result = Start.RenderEffect(effect, layer.Surface, new StartOptions()))
            {
                layer.Surface.CopySurface(result);
            }
        }
    }

    /// <summary>An open document, with the path and file type it is saved to.</summary>
    public class DocumentWorkspace
    {
        private readonly Document document;
        private string filePath;
        private FileType fileType;

        public DocumentWorkspace(Document document, string filePath)
        {
            this.document = document;
            this.filePath = filePath;
        }

        public Document Document { get { return document; } }
        public string FilePath { get { return filePath; } }

        /// <summary>Saves the document to its path through its file type, with the type's default settings.</summary>
        public bool DoSave(bool tryToFlatten)
        {
            if (fileType == null) return false;
            Start.SaveDocument(fileType, document, filePath, fileType.CreateDefaultSaveConfigToken());
            return true;
        }
    }

    public abstract class AppWorkspaceAction
    {
        public abstract void PerformAction(AppWorkspace appWorkspace);
    }

    public class CloseWorkspaceAction : AppWorkspaceAction
    {
        private readonly DocumentWorkspace closeMe;

        public CloseWorkspaceAction(DocumentWorkspace closeMe)
        {
            this.closeMe = closeMe;
        }

        public override void PerformAction(AppWorkspace appWorkspace)
        {
            appWorkspace.CloseWorkspace(closeMe);
        }
    }

    /// <summary>The host's helpers for how selections combine; a program finds the host's assembly through this type.</summary>
    public static class SelectionCombineModeExtensions
    {
    }
}
