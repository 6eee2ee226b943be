/*
 * Defines empty trigger hooks tagged with priority attributes: two database triggers, one taking a
 * table of operation records and one a single record, and one installer trigger taking the Windows
 * Installer session plus directory, job, port, cleaner and server strings. Also declares the
 * attribute that marks installer triggers and a helper that builds an XML element.
 */
using System;
using TORDENO.DataModel;
using PSSDB;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;


namespace SvrPostTriggers
{
    /// <summary>
    /// 数据库触发器代码一定要自己控制代码执行的时间，不要导致界面超时。
    /// 除特殊情况外，一律不要调用同步的代码。
    /// </summary>
    public static class StdDbTrigger
    {
        #region Opers

        [PSSDB.DbTrigger(Priority = 0)]
        public static void OpersTrigger(TORDENO.DataModel.EntityTable<PSSDB.PSDBOper> opers)
        {
        }

        #endregion

        #region OperRecord

        [PSSDB.DbTrigger(Priority = 0)]
        public static void OperRecordTrigger(PSSDB.PSDBOper oper)
        {

        }

        #endregion
        
    }


    #region InstallerTriggerAttribute

    /// <summary>
    /// 声明一个方法是安装程序的触发器
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class InstallerTriggerAttribute : Attribute
    {
        public InstallerTriggerAttribute() { }

        /// <summary>
        /// 值越小，优先级越高
        /// </summary>
        public int Priority
        {
            // Defaults to 1 when unset, so a trigger tagged without Priority ranks after one given
            // 0.
            get;
            set;
        } = 1;

    }

    #endregion

    public static class StdInstallerTrigger
    {
        [InstallerTrigger(Priority = 0)]
        public static void Trigger(Microsoft.Deployment.WindowsInstaller.Session session,
            string target_dir, string active_jobs, string cash_ports, string cleaner_params,
            string global_server)
        {
        }

        /// <summary>
        /// A null attrs throws when enumerated; an empty array gives an element holding only the
        /// value.
        /// </summary>
        private static XElement CreateXElement(string name, XAttribute[] attrs, object value)
        {
            XElement element = new XElement(name, value);
            foreach (var a in attrs)
                element.Add(a);
            return element;
        }

    }

}
