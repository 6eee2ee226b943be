/*
 * Describes one report: its server path, display name, hidden flag, optional address list, output
 * format and an ordered list of typed parameters. Parameters are added by name and type, given
 * values later by name, and read back in order for rendering.
 */
using PSSDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SSRSUtils
{
    public class SSRSReport
    {
        private ReportExtension f_def_extension;
        public SSRSReport(String path)
        {
            this.Path = path;
        }

        public SSRSReport(PSDBReport db_report)
        {
            this.Path = db_report.Path;
            this.Name = db_report.Name;
            this.Hide = db_report.Hide;
            this.f_adresses = db_report.Address;
        }

        private string f_adresses { get; set; }

        public string Path { get; set; }
        public string FileName { get {
                if(string.IsNullOrEmpty(Path)) { return ""; }
                // Returns the text after the last '/'. A path without '/' is returned whole, and
                // an empty path gives an empty string.
                return Path.Substring(Path.LastIndexOf('/') + 1); } }
        public string Name { get; set; }
        public bool Hide { get; set; }
        public string[] Addresses {
            get {
                if(string.IsNullOrEmpty(f_adresses)) { return null; }
                // Splits on ';' or ',' and drops empty parts without trimming, so "a;b,,c" gives
                // a, b and c. It returns null rather than an empty array when no addresses are
                // set.
                return f_adresses.Split(';', ',').Where(x => x != "").ToArray();
            }
        }

        public ReportExtension RepExtension
        {
            get
            {
                return f_def_extension;
            }
            set
            {
                f_def_extension = value;

            }
        }

        private List<Parameter> f_lst_params = new List<Parameter>();
        public Parameter[] ReportParameters
        {
            get
            {
                // Returns a new array on each call, so assigning into that array does not change
                // the stored list.
                return f_lst_params.ToArray();
            }
        }

        /// <summary>
        /// Вариант значения параметра отчета. Некоторые могут игнорироваться или приводить к ошибке готовности отчета
        /// </summary>        
        public void AddParameter(String name, RepParamType rtype, object value = null)
        {
            f_lst_params.Add(new Parameter() { Name = name, RType = rtype, Value = value });
        }

        public void SetParamValue(String name, object value)
        {
            // Only the first parameter with that name is changed. An unknown name gives -1, and
            // the indexer then throws ArgumentOutOfRangeException.
            int idx = f_lst_params.FindIndex((i) => i.Name == name);
            Parameter item = f_lst_params[idx];
            item.Value = value;
            f_lst_params[idx] = item; 
        }

        public string StrExtension
        {
            get
            {
                // PDF gives .pdf, EXCEL gives .xls, and every other value gives .doc.
                if (RepExtension == ReportExtension.PDF)
                {
                    return "." + RepExtension.ToString().ToLower();
                }
                if (RepExtension == ReportExtension.EXCEL)
                {
                    return ".xls";
                }

                return ".doc";
            }
        }

        public object GetParameter(String name)
        {
            try
            {
                // Any failure, including an unknown name, returns an empty string. A stored null
                // Value is returned as null.
                return f_lst_params.First(i => i.Name == name).Value;
            }
            catch
            {
                return "";
            }
        }
    }
}
