/*
 * Keeps a table from an integer handle to a CHander record that pairs that handle with a platform
 * version. AddOutputHander keys each record by the handle it is given, so the handle it returns
 * equals its input and a repeated handle replaces the earlier record. GetInputHander and
 * RemoveHander look records up by that same key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using iVMS5200.Delegate;

namespace iVMS5200.Common
{
    internal class HandleManagement
    {
        #region 其它变量

        private Dictionary<int, CHander> m_HanderList;//保存最新的，包括池子中的句柄对

        #endregion

        #region 构造

        public HandleManagement()
        {
            m_HanderList = new Dictionary<int, CHander>();
        }

        #endregion

        #region 函数

        //插入新的输入和输出句柄
        public int AddOutputHander(int iInputHander, iVMS5200.Enum.enumPlatformVersion version)
        {
            int retHander = iInputHander;
            CHander cpu = new CHander(iInputHander, version);
            // Removing first keeps Dictionary.Add from throwing on a duplicate key; for example,
            // adding handle 5 twice leaves one record that holds the second version.
            RemoveHander(retHander);
            m_HanderList.Add(retHander, cpu);
            return retHander;
        }

        //根据给出的输出句柄，查找输出输出的句柄对，找到返回一个实例，否则返回null
        public CHander GetInputHander(int iOutputHander)
        {
            CHander cp;
            // Returns null rather than throwing when the handle is absent, so callers must check
            // the result for null.
            if (m_HanderList.ContainsKey(iOutputHander))
            {
                cp = m_HanderList[iOutputHander];
                return cp;
            }

            return null;

        }

        //根据给出的输出句柄，移除输入和输出的句柄记录，成功返回true，失败返回false
        public bool RemoveHander(int iOutputHander)
        {
            if (m_HanderList.ContainsKey(iOutputHander))
            {
                return m_HanderList.Remove(iOutputHander);
            }

            return false;
        }

        //新建一个输出句柄
        private int CreateOutHander()
        {
            //用Guid对象的GetHashCode()函数
            Guid newGuid = Guid.NewGuid();
            return System.Math.Abs(newGuid.GetHashCode());
        }
        #endregion
    }

    internal class CHander
    {
        public int iHander { get; private set; }
        public iVMS5200.Enum.enumPlatformVersion enumVersion { get; private set; }

        public CHander(int hander, iVMS5200.Enum.enumPlatformVersion version)
        {
            this.iHander = hander;
            this.enumVersion = version;
        }
    }
}
