/*
 * Keeps an in-memory list of criteria mirrored in the XML file Criterions.xml. The constructor
 * gets the database and loads the file, creating one with an empty root element if none exists.
 * Each add, update or remove then rewrites the whole file from the list. Criteria are matched by
 * Code. Channel names are not written to the file: loading and updating refill them by matching a
 * camera's Code to ChannelNum.
 */
using PSSDB;
using PSBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CriterionScreenshot
{
    public class CriterionWrapper
    {
        /// <summary>
        /// Relative path, so it resolves against the process's current directory.
        /// </summary>
        private readonly string f_file = "Criterions.xml";

        /// <summary>
        /// Used here only to look up camera names by code.
        /// </summary>
        private SELRABEXDatabase f_db;

        /// <summary>
        /// New criteria are stored as the caller's own instance, so later changes to that object
        /// show up in this list.
        /// </summary>
        public List<PSServerBase.Criterion> Criterions { get; private set; }

        public CriterionWrapper()
        {
            Criterions = new List<PSServerBase.Criterion>();

            f_db = PSStatic.GetDatabase(false);

            // Must run here so the file exists before UpdateXmlCriterions loads it.
            LoadCriterions();
        }

        public void AddOrUpdateCriterion(PSServerBase.Criterion criterion)
        {
            if (criterion.Name == null)
            {
                criterion.Name = "Criterion";
            }

            if (criterion.ChannelName == null)
            {
                criterion.ChannelName = "";
            }

            // Example: with stored codes 1 and 2, an incoming Code 3 is appended, while an
            // incoming Code 2 has its name, active flag and channel copied onto the stored item.
            if (Criterions.Exists(x=>x.Code == criterion.Code)==false)
            {
                Criterions.Add(criterion);
            }
            else
            {
                // The stored instance is kept and edited, so references to it held elsewhere stay
                // current.
                var crit = Criterions.First(x => x.Code == criterion.Code);

                crit.Name = criterion.Name;
                crit.IsActive = criterion.IsActive;
                crit.ChannelNum = criterion.ChannelNum;

                // A ChannelNum with no matching camera, such as the 0 set by the edit dialog's
                // clear button, gives an empty channel name.
                var cam = f_db.Cameras.SelectWithAutoSort().FirstOrDefault(x => x.Code == criterion.ChannelNum);
                if (cam==null)
                {
                    crit.ChannelName = "";
                }
                else
                {
                    crit.ChannelName = cam.Name;
                }
            }

            UpdateXmlCriterions();
        }

        public void RemoveCriterion(PSServerBase.Criterion criterion)
        {
            Criterions.RemoveAll(x=>x.Code == criterion.Code);

            UpdateXmlCriterions();
        }

        private void UpdateXmlCriterions()
        {
            // Load relies on the file that LoadCriterions made sure exists; its root element is
            // emptied and refilled.
            var xdoc = XDocument.Load(f_file);
            xdoc.Root.RemoveNodes();

            foreach (var cr in Criterions)
            {
                // Only these four attributes are saved; the bool is written in a form
                // Boolean.TryParse reads back on load.
                xdoc.Root.Add(new XElement("Criterion",
                    new XAttribute("Code", cr.Code),
                    new XAttribute("Name",cr.Name == null ? "Criterion": cr.Name),
                    new XAttribute("IsActive", cr.IsActive),
                    new XAttribute("ChannelNum", cr.ChannelNum)));
            }

            xdoc.Save(f_file);
        }
        private void LoadCriterions()
        {
            Criterions.Clear();

            // First run: an empty file is written and the list stays empty.
            if (!System.IO.File.Exists(f_file))
            {
                var nxdoc = new XDocument(new XElement("Criterions"));
                nxdoc.Save(f_file);
                return;
            }

            XDocument xdoc = XDocument.Load(f_file);

            if (!xdoc.Root.HasElements)
            {
                return;
            }

            // Every child element is read, whatever its name.
            foreach (var el_criterion in xdoc.Root.Elements())
            {
                Criterions.Add(XElementToCriterion(el_criterion));
            }
        }

        /// <summary>
        /// Parses each attribute on its own with a fallback: an empty or missing Name becomes
        /// "Criterion", an unparsable ChannelNum leaves ChannelNum unset and ChannelName empty,
        /// IsActive defaults to false, and Code to 0. Several elements with bad codes all get Code
        /// 0, so AddOrUpdateCriterion and RemoveCriterion treat them as one code.
        /// </summary>
        private PSServerBase.Criterion XElementToCriterion(XElement el_criterion)
        {
            string strval = "";

            var crit = new PSServerBase.Criterion();

            strval = GetAttrValue(el_criterion, "Name");
            if (strval=="")
            {
                crit.Name = "Criterion";
            }
            else
            {
                crit.Name = strval;
            }

            int int_res = 0;
            strval = GetAttrValue(el_criterion, "ChannelNum");
            if (Int32.TryParse(strval, out int_res))
            {
                crit.ChannelNum = int_res;

                var cam = f_db.Cameras.SelectWithAutoSort().FirstOrDefault(x => x.Code == int_res);
                if (cam == null)
                {
                    crit.ChannelName = "";
                }
                else
                {
                    crit.ChannelName = cam.Name;
                }
            }
            else
            {
                crit.ChannelName = "";
            }

            bool bool_res;
            strval = GetAttrValue(el_criterion, "IsActive");
            if (Boolean.TryParse(strval, out bool_res) == true)
            {
                crit.IsActive = bool_res;
            }
            else
            {
                crit.IsActive = false;
            }

            strval = GetAttrValue(el_criterion, "Code");
            if (Int32.TryParse(strval, out int_res))
            {
                crit.Code = int_res;
            }
            else
            {
                crit.Code = 0;
            }

            return crit;
        }

        /// <summary>
        /// Returns "" for a null element, an empty name or a missing attribute, so callers test a
        /// single case.
        /// </summary>
        private string GetAttrValue(XElement el, string attr_name)
        {
            if (el == null || string.IsNullOrEmpty(attr_name))
            {
                return "";
            }

            var attr_el = el.Attribute(attr_name);

            if (attr_el == null)
            {
                return "";
            }

            return attr_el.Value; 
        }
    }
}
