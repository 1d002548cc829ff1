/*
 * Holds query results as a three-dimensional grid of ElementData cells, addressed by code,
 * indicator and date index, with one status flag for the whole result and one per cell.
 * GetElementValue reads one cell. It turns a failed overall status, a missing array or an
 * out-of-range index into a new ElementData that carries a NULL or ERROR flag and a message, so it
 * does not throw. CsqData and ChqData each pair one BrileNia result with a timestamp and an
 * integer identifier, and both have the same shape.
 */
using System;

namespace BellaTec
{
    ///<summary>
    ///主要针对csd、css返回值类型
    /// </summary>
    public class BrileNia
    {
        // 3维返回值将返回3维数组。x为第一维度,维度大小取决于code 的数量；y为第二维度，维度大小取决于indicator 的数量；z为第三维度，维度大小取决于date的长度
        public ElementData[, ,] DataArray;   //返回数据

        //由于返回数据数组有多维，此属性在查询时给出明确的数据获取到的状态，当为ERROR时，请退出循环，重新检查输入。
        public ReturnFlag DataFlag;
        /// <summary>
        /// The field is typed object, so this enum default is boxed. Its value 10000000 is shared
        /// with EQERR_BASE_GENERAL, so the two codes cannot be told apart.
        /// </summary>
        public object ExceptionInfo = OptionEnums.EQErr.EQERR_BASE;

        /// <summary>
        /// 返回指定位置的数据元素，输入位置如果找不到返回默认值
        /// </summary>
        /// <param name="x">code序号</param>
        /// <param name="y">指标序号</param>
        /// <param name="z">日期序号</param>
        /// <returns>获取数据</returns>
        public ElementData GetElementValue(int x, int y, int z)
        {
            // The checks run in this order: overall status, then a null array, then each upper
            // bound. A DataFlag of EXCEPTION passes this test and goes on to the array read.
            // Example: on a 2×3×5 array, (2,0,0) returns ERROR with the X-dimension message, while
            // (1,2,4) is the last valid cell.
            if (DataFlag == ReturnFlag.NULL || DataFlag == ReturnFlag.ERROR)
                return new ElementData(ReturnFlag.NULL, "数据源错误");
            else if (DataArray == null)
                return new ElementData(ReturnFlag.NULL, "数据源为空");
            else if (x >= DataArray.GetLength(0))
                return new ElementData(ReturnFlag.ERROR, "X维数据超限");
            else if (y >= DataArray.GetLength(1))
                return new ElementData(ReturnFlag.ERROR, "Y维数据超限");
            else if (z >= DataArray.GetLength(2))
                return new ElementData(ReturnFlag.ERROR, "Z维数据超限");
            // Negative indices pass every bound check above. (-1,0,0) throws
            // IndexOutOfRangeException here and comes back as an ERROR cell whose value holds the
            // exception text. A null cell stored in the array is returned as null, not wrapped.
            try
            {
                return DataArray[x, y, z];
            }
            catch (Exception ex)
            {
                return new ElementData(ReturnFlag.ERROR, "获取数据异常：" + ex.ToString());
            }
        }

        public class ElementData
        {
            #region 变量定义
            /// <summary>
            /// Code名称
            /// </summary>
            private string nameX;
            /// <summary>
            /// 指标名称
            /// </summary>
            private string nameY;
            /// <summary>
            /// 日期名称
            /// </summary>
            private string nameZ;
            /// <summary>
            /// 返回数据状态
            /// </summary>
            private ReturnFlag rtnFlag;
            /// <summary>
            /// 返回数据组件
            /// </summary>
            private object elementValue;
            /// <summary>
            /// 数据类型
            /// </summary>
            private Type valueType;
            #endregion

            #region 属性
            // X方向数据名称
            public string NameX
            {
                get { return nameX; }
                set { nameX = value; }
            }
            // Y方向数据名称
            public string NameY
            {
                get { return nameY; }
                set { nameY = value; }
            }
            // Z方向数据名称
            public string NameZ
            {
                get { return nameZ; }
                set { nameZ = value; }
            }
            // 返回值状态
            public ReturnFlag RtnFlag
            {
                get { return rtnFlag; }
                set { rtnFlag = value; }
            }
            // 数据源的原始类型
            public object ElementValue
            {
                get { return elementValue; }
                set { elementValue = value; }
            }
            // 数据原始数据源类型,返回指标代码，由客户自行处理
            public Type ValueType
            {
                get { return valueType; }
                set { valueType = value; }
            }
            #endregion

            /// <summary>
            /// Leaves every field at its default: names, value and ValueType are null, and RtnFlag
            /// is SUCCESS because SUCCESS is 0.
            /// </summary>
            public ElementData() { }
            /// <summary>
            /// Builds status cells. Names become empty strings and ValueType stays null.
            /// </summary>
            public ElementData(ReturnFlag flag, object val)
            {
                rtnFlag = flag;
                nameX = "";
                nameY = "";
                nameZ = "";
                elementValue = val;
            }
            public ElementData(ReturnFlag flag, string strX, string strY, string strZ, object val)
            {
                rtnFlag = flag;
                nameX = strX;
                nameY = strY;
                nameZ = strZ;
                elementValue = val;
            }
            public ElementData(ReturnFlag flag, string strX, string strY, string strZ, object val, Type valType)
            {
                rtnFlag = flag;
                nameX = strX;
                nameY = strY;
                nameZ = strZ;
                elementValue = val;
                valueType = valType;
            }


            /// <summary>
            /// Returns empty text for NULL or ERROR cells and for a null or empty value. Every
            /// other flag, EXCEPTION included, yields the three names and the value joined by tab
            /// characters, so names A, B, C with value 1.5 give four tab-separated fields.
            /// </summary>
            public override string ToString()
            {
                if (rtnFlag == ReturnFlag.NULL || rtnFlag == ReturnFlag.ERROR)
                    return "";
                else if (elementValue == null || string.IsNullOrEmpty(elementValue.ToString()))
                    return "";
                else return nameX + "\t" + NameY + "\t" + nameZ + "\t" + elementValue.ToString();

            }
        }
        /// <summary>
        /// Values are fixed at 0 to 3. GetElementValue treats only NULL and ERROR as a failed
        /// overall status.
        /// </summary>
        public enum ReturnFlag
        {
            SUCCESS = 0,//正常
            NULL = 1,  //数据源为空，当从原生数据源读取数据异常时，设置成此状态
            ERROR = 2,  //数据源错误 当解析数据源后，发现数据格式无法适应时，设置成此状态
            EXCEPTION = 3   //程序异常
        }
    }

    /// <summary>
    /// 定义异步下载数据返回类型
    /// 
    /// </summary>
    public class CsqData
    {
        private DateTime timeKey;     //时间标识，精确到毫秒
        private int serialID;           //识别码
        private BrileNia data;       //异步回调数据

        #region 属性设计
        public DateTime TimeKey
        {
            get { return timeKey; }
            set { timeKey = value; }
        }
        public int SerialID
        {
            get { return serialID; }
            set { serialID = value; }
        }
        public BrileNia Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion

        /// <summary>
        /// Stores the given BrileNia reference as it is, so later changes to that object show
        /// through Data.
        /// </summary>
        public CsqData(DateTime _time, int _id, BrileNia _data)
        {
            this.timeKey = _time;
            this.serialID = _id;
            this.data = _data;
        }
    }
    /// <summary>
    /// /定义异步下载数据返回类型
    /// </summary>
    public class ChqData
    {
        private DateTime timeKey;     //时间标识，精确到毫秒
        private int serialID;           //识别码
        private BrileNia data;       //异步回调数据

        #region 属性设计
        public DateTime TimeKey
        {
            get { return timeKey; }
            set { timeKey = value; }
        }
        public int SerialID
        {
            get { return serialID; }
            set { serialID = value; }
        }
        public BrileNia Data
        {
            get { return data; }
            set { data = value; }
        }
        #endregion

        /// <summary>
        /// Same layout as CsqData. The two types share no base class, so code that handles both
        /// must treat them separately.
        /// </summary>
        public ChqData(DateTime _time, int _id, BrileNia _data)
        {
            this.timeKey = _time;
            this.serialID = _id;
            this.data = _data;
        }
    }
}
