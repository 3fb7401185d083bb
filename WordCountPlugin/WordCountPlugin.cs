/*
 * Counts the words in every conversation of the open project and shows a per-conversation and
 * grand-total report in a message box. Run sums CountWords over each dialogue node's active
 * localized text. CountWords first has CleanString remove bracketed tags and pipes, then counts
 * runs of non-whitespace. On any exception Run logs it, shows a notice and returns false.
 */
using log4net;
using System;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using VellaVio.ChatMapper;
using VellaVio.ChatMapper.Interfaces;
using System.Windows;

namespace WordCountPlugin
{
    /// <summary>
    /// MEF exports this class under the named contract as an IChatMapperExporter, so the host can
    /// discover it.
    /// </summary>
    [Export("/App/Exporters", typeof(IChatMapperExporter))]
    public class WordCountPlugin : IChatMapperExporter, IExecutableCommand
    {
        #region Fields (1) 
        private readonly ILog log =
            LogManager.GetLogger(typeof(WordCountPlugin));
        #endregion Fields

        #region Methods (4)
        public bool Run(params object[] args)
        {
            try
            {
                string s = "Word Counts by Conversation:\n\n";
                int total = 0;

                foreach (Conversation c in ChatMapperProjectHandler.Project.Assets.Conversations)
                {
                    int convoTotal = 0;

                    foreach (DialogNode dNode in c.DialogNodes)
                    {
                        convoTotal += CountWords(dNode.ActiveLocalizedText);
                    }

                    // The n0 format adds group separators and no decimals, e.g. 12345 becomes
                    // "12,345" in an English culture.
                    s += "    " + string.Format("{0:n0}", convoTotal) + 
                        "\tConvo " + c.ID + ": " + c.Fields[(int) ConversationFields.Title].SValue + "\n";
                    total += convoTotal;
                    
                }
                s += "\n    " + string.Format("{0:n0}", total) + "\tGrand Total";
                MessageBox.Show(s);
                return true;
            }
            catch(Exception ex)
            {
                // One failing conversation aborts the whole report, so no partial totals are
                // shown.
                MessageBox.Show("There was an error... please check the log.");
                log.Error(ex.ToString());
                return false;
            }            
        }

        #region Helpers (2)

        private int CountWords(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }
            // Counts maximal runs of non-whitespace, so "Hi  there!" gives 2.
            var regex = new Regex(@"[\S]+");
            return regex.Matches(CleanString(s)).Count;
        }

        private string CleanString(string s)
        {
            // The lazy match stops at the first ']', and tags containing whitespace or '[' are
            // left alone. "[em1]Hello" becomes " Hello", so the tag isn't counted and doesn't fuse
            // with neighbouring words.
            s = Regex.Replace(s, @"(\[[^\[\s]+?\])", " ");
            // Pipes become spaces, so "yes|no" counts as two words.
            s = s.Replace("|", " ");
            return s;
        }
        #endregion Helpers
        #endregion Methods

        #region Properties (4) 

        public string Author
        {
            get { return "Northwind Software"; }
        }
        public string Description
        {
            get { return "Count words in all conversations excluding known dialogue tags."; }
        }
        public string Title
        {
            get { return "Word Count"; }
        }
        public string Version
        {
            get { return "1.0"; }
        }
        #endregion Properties
    }
}
