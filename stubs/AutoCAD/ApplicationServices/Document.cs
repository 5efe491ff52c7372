// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.ApplicationServices documents (a drawing open in
// the CAD with its command line) and the collection of open documents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>A drawing open in the CAD.</summary>
    public sealed partial class Document
    {
        private readonly List<string> m_queued = new List<string>();
        private int m_lockCount;

        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        /// <summary>The drawing's file (full path), or "DrawingN.dwg" for a new one.</summary>
        public string Name { get; internal set; }

        /// <summary>True when the drawing has changed since it was read or saved (DBMOD).</summary>
        internal bool IsModified => Database.IsModified;

        /// <summary>Locks the document for changes made outside a command (a modeless dialog, an event).</summary>
        public DocumentLock LockDocument() => new DocumentLock(this);

        internal void AddLock(int delta)
        {
            m_lockCount += delta;
        }

        /// <summary>Queues text to run as if typed, after the current command ends: each line a command or an answer.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            m_queued.Add(command);
        }

        /// <summary>The text queued since the last call (the host runs it).</summary>
        internal string TakeQueuedText()
        {
            string text = string.Concat(m_queued);
            m_queued.Clear();
            return text;
        }

        public override string ToString() => Name;
    }

    /// <summary>The lock of a document; disposing it unlocks.</summary>
    public sealed partial class DocumentLock : IDisposable
    {
        private Document m_document;

        internal DocumentLock(Document document)
        {
            m_document = document;
            document.AddLock(1);
        }

        public void Dispose()
        {
            if (m_document != null)
            {
                m_document.AddLock(-1);
                m_document = null;
            }
        }
    }

    /// <summary>The documents open in the CAD, one of them active.</summary>
    public sealed partial class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> m_documents = new List<Document>();
        private Document m_active;
        private int m_newCount;

        internal DocumentCollection() { }

        /// <summary>The document the user works in; setting it makes its drawing the working database.</summary>
        public Document MdiActiveDocument
        {
            get => m_active;
            set
            {
                if (value != null && !m_documents.Contains(value))
                {
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "The document is not open.");
                }
                m_active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
            }
        }

        /// <summary>Opens a drawing file as a new document and makes it active (as the CAD shows it).</summary>
        public Document Open(string fileName) => Open(fileName, false, null);

        public Document Open(string fileName, bool forReadOnly) => Open(fileName, forReadOnly, null);

        public Document Open(string fileName, bool forReadOnly, string password)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.FileNotFound, "No file name.");
            }
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, forReadOnly ? FileShare.ReadWrite : FileShare.Read, true, password);
            // A drawing already open is activated, not opened twice.
            Document open = m_documents.FirstOrDefault(d => string.Equals(d.Name, db.Filename, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                db.Dispose();
                MdiActiveDocument = open;
                return open;
            }
            return AddDocument(db, db.Filename);
        }

        /// <summary>A new document from a template file (a new empty drawing for "" or null) made active.</summary>
        public Document Add(string templateFileName)
        {
            Database db;
            if (string.IsNullOrEmpty(templateFileName))
            {
                db = new Database(true, false);
            }
            else
            {
                db = new Database(false, false);
                db.ReadDwgFile(templateFileName, FileShare.Read, true, null);
            }
            m_newCount++;
            return AddDocument(db, "Drawing" + m_newCount + ".dwg");
        }

        private Document AddDocument(Database db, string name)
        {
            var doc = new Document(db, name);
            m_documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        public IEnumerator<Document> GetEnumerator() => m_documents.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_documents.GetEnumerator();
    }
}
