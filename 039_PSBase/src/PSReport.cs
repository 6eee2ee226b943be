/*
 * Extension methods that load a report definition into a LocalReport from a resource embedded in
 * an assembly, given either the Assembly itself or a file path to load it from.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Reporting.WinForms;

namespace PSBase
{
    public static class PSReport
    {
        public static void LoadEmbedded(this LocalReport report, Assembly assembly, string path)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            if (path == null)
                throw new ArgumentNullException("path");
            // path is a manifest resource name, not a file path. GetManifestResourceStream returns
            // null when no resource has that name, and that case is turned into
            // FileNotFoundException.
            var stream = assembly.GetManifestResourceStream(path);
            if (stream == null)
                throw new FileNotFoundException(string.Format("Ресурс {0} не найден.", path));
            using (stream)
                report.LoadReportDefinition(stream);
        }

        public static void LoadEmbedded(this LocalReport report, string assembly_file, string path)
        {
            if (assembly_file == null)
                throw new ArgumentNullException("assembly_file");
            var asm = Assembly.LoadFrom(assembly_file);
            LoadEmbedded(report, asm, path);
        }
    }
}
