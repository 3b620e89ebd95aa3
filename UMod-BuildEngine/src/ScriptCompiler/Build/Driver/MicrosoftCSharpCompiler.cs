using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;

namespace UMod.BuildEngine.ScriptCompiler.Build.Driver
{
    /// <summary>
    /// Compiles through CodeDom's CSharpCodeProvider, the fallback when the Mono compiler cannot
    /// be run.
    /// </summary>
    internal sealed class MicrosoftCSharpCompiler : ICompiler
    {
        public bool Successful
        {
            get { return successful; }
        }

        bool successful = false;

        public CompiledAssembly Compile(ScriptCompileSource source, ScriptCompileOutputInfo output, CompilerContext context)
        {
            successful = false;
            context.Report.Clear();

            string folder = DriverFiles.CreateTempFolder();
            try
            {
                string outputFile = Path.Combine(folder, output.OutputName + ".dll");
                var parameters = new CompilerParameters
                {
                    GenerateExecutable = false,
                    GenerateInMemory = false,
                    OutputAssembly = outputFile,
                    // Keeps the provider's own temporary files inside the folder removed below.
                    TempFiles = new TempFileCollection(folder)
                };

                foreach (string reference in source.References)
                    parameters.ReferencedAssemblies.Add(DriverFiles.ReferenceFile(reference));

                if (source.Defines.Any())
                    parameters.CompilerOptions = "-define:" + string.Join(";", source.Defines);

                CompilerResults results;
                using (var provider = new CSharpCodeProvider())
                    results = provider.CompileAssemblyFromFile(parameters, source.SourceFiles.ToArray());

                foreach (CompilerError error in results.Errors)
                {
                    string message = error.ErrorText;
                    if (!string.IsNullOrEmpty(error.FileName))
                        message = string.Format("{0}({1},{2}): {3}", error.FileName, error.Line, error.Column, message);

                    if (error.IsWarning)
                        context.Report.AddWarning(message, error.ErrorNumber);
                    else
                        context.Report.AddError(message, error.ErrorNumber);
                }

                string log = string.Join(Environment.NewLine, results.Output.Cast<string>());
                CompiledAssembly result = DriverFiles.ReadOutput(outputFile, output.OutputName, context.Report, log);
                successful = result != null;
                return result;
            }
            finally
            {
                DriverFiles.DeleteFolder(folder);
            }
        }
    }
}
