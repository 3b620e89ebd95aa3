/*
 * Collects compiler warnings and errors as preformatted lines, and reports their counts and a
 * combined text. Only code in this assembly can create a log, through the internal constructor.
 */
using System.Collections.Generic;
using System.Text;

namespace UMod.BuildEngine.ScriptCompiler
{
    public sealed class CompilerLog
    {
        public string FullLog
        {
            get
            {
                // Errors come before warnings, each on its own line, whatever order they were
                // added in.
                StringBuilder builder = new StringBuilder();
                foreach (string e in errors)
                    builder.AppendLine(e);

                foreach (string e in warnings)
                    builder.AppendLine(e);

                return builder.ToString();
            }
        }

        public IEnumerable<string> Warnings
        {
            get { return warnings; }
        }

        public IEnumerable<string> Errors
        {
            get { return errors; }
        }

        public int WarningCount
        {
            get { return this.warnings.Count; }
        }

        public int ErrorCount
        {
            get { return this.errors.Count; }
        }

        public bool HasWarnings
        {
            get { return WarningCount > 0; }
        }

        public bool HasErrors
        {
            get { return ErrorCount > 0; }
        }

        List<string> warnings = new List<string>();
        List<string> errors = new List<string>();

        internal CompilerLog()
        {
        }

        public void AddWarning(string warning, string warningCode)
        {
            // For example, warning "x unused" with code CS0168 is stored as "[Warning]: (CS0168):
            // x unused".
            warnings.Add(string.Format("[Warning]: ({0}): {1}", warningCode, warning));
        }

        public void AddError(string error, string errorCode)
        {
            errors.Add(string.Format("[Error]: ({0}): {1}", errorCode, error));
        }

        public void Clear()
        {
            // Empties both lists, so HasErrors and HasWarnings read false until new entries
            // arrive.
            warnings.Clear();
            errors.Clear();
        }
    }
}
