/*
 * Declares managed mirrors of a native API's callbacks and data blocks so they can be marshalled
 * across P/Invoke. Query results arrive as an EQDATA or EQCtrData block. Their label arrays and
 * value array are raw native pointers. The Operator and GetAt methods turn indexes into the
 * address of one EQVARIENT cell, which a caller must still marshal and read through its Vartype
 * and union. Nothing here copies or frees native memory, so every returned address is only usable
 * while the native block is alive.
 */
using System;
using System.Runtime.InteropServices;

namespace BellaTec
{
    /// <summary>
    /// Only groups the interop types; the class holds no state of its own.
    /// </summary>
    public class Structs
    {

        /// 交易回调，可为NULL
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void IDataCallback(IntPtr pData, IntPtr pUserParam);

        //接口日志回调函数
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ILogCallback(string strLog);

        /// <summary>
        /// Sequential layout puts fields in declaration order with native alignment, so reordering
        /// or retyping any field shifts the bytes the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ORDERINFO
        {
            /// <summary>
            /// ByValTStr embeds a fixed 20-byte ANSI buffer inline. The marshaller keeps room for a
            /// null terminator, so longer codes are cut short.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string Code;
            public double Volume;       //委托量
            public float Price;
            public int Date;
            public int Time;
            public OptionEnums.OperateType Optype;
            public float Cost;
            public float Rate;
            public int Reserve;
        }


        //系统登陆结构体
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQLOGININFO
        {
            /// <summary>
            /// Each credential takes a fixed 255-byte inline buffer rather than a pointer, so both
            /// strings travel inside the struct itself.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string UserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string Password;
        }


        /// 统一调用终端回调函数代理
        /// 由于回调数据结构中存储指针及文件，所以当前支持结构体数组
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQCHAR
        {
            /// pChar
            public IntPtr pChar;

            /// Size
            public uint Size;
        }


        //选择类型的转换
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQVARIENT
        {
            /// Vartype
            public OptionEnums.EQVarType Vartype;      //选择类型

            /// UnionValue
            public UnionValues UnionValue;


            /// <summary>
            /// Every member sits at offset 0 and shares the same bytes. The union is therefore as
            /// wide as its largest members (long, ulong, double: 8 bytes). Only the member that
            /// matches Vartype holds a meaningful value.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct UnionValues
            {
                //选择成员
                [FieldOffset(0)]
                public char Val_Char;

                /// <summary>
                /// By default Boolean marshals here as a 4-byte BOOL, which overlaps the low bytes
                /// of the other members.
                /// </summary>
                [FieldOffset(0)]
                public Boolean Val_Bool;

                [FieldOffset(0)]
                public short Val_Short;

                [FieldOffset(0)]
                public ushort Val_Ushort;

                [FieldOffset(0)]
                public int Val_Int;

                [FieldOffset(0)]
                public uint Val_Uint;

                [FieldOffset(0)]
                public long Val_Int64;

                [FieldOffset(0)]
                public ulong Val_Uint64;

                [FieldOffset(0)]
                public Single Val_Float;

                [FieldOffset(0)]
                public Double Val_Double;
            };
            /// Eqchar
            public EQCHAR Eqchar;
        }

        //选择数组类型的转换
        //保证跨语言调用回调
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQVARIENTARRAY
        {

            /// pEQVarient
            public IntPtr pEQVarient;

            /// Size
            public uint Size;

        };

        //用于IQuote回调类
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQMSG
        {

            /// Version
            public int Version;

            /// MsgType
            public OptionEnums.EQMsgType MsgType;

            /// Err
            public OptionEnums.EQErr Err;

            /// RequestID           
            public int RequestID;

            /// SerialID           
            public int SerialID;

            /// pEQData           
            public IntPtr pEQData;

        };


        ///返回的数据区              
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQDATA
        {
            /// 证券字符串数组字段首地址，表示为证券字符串数组（包含了指向证券字符串数组）
            public EQCHARARRAY CodeArray;

            /// 指标字符串数组首地址，表示为指标字符串数组（包含了指向指标字符串数组）
            public EQCHARARRAY IndicatorArray;

            /// 日期字符串数组首地址，表示为日期字符串数组（包含了指向日期字符串数组）
            public EQCHARARRAY DateArray;

            // 取得指定（证券、指标、日期）的对应单元值的指针
            public IntPtr Operator(UInt64 idxCode, UInt64 idxIndicator, UInt64 idxDate = 0)
            {
                // An empty value array means there are no results, so no cell address exists.
                if (ValueArray.Size == 0)
                {
                    return System.IntPtr.Zero;
                }
                // Rejects a value array whose length disagrees with the three label counts;
                // otherwise the stride arithmetic below could point past its end.
                if (ValueArray.Size != CodeArray.Size * DateArray.Size * IndicatorArray.Size)
                {
                    return System.IntPtr.Zero;
                }
                if (idxCode < CodeArray.Size && idxIndicator < IndicatorArray.Size && idxDate < DateArray.Size)
                {
                    // The date index has the largest stride, then code, and the indicator varies
                    // fastest. Example: 2 codes, 3 indicators and 4 dates, cell (code 1, indicator
                    // 2, date 3), gives 2*3*3 + 3*1 + 2 = 23, the last of 24 cells.
                    long index = CodeArray.Size * IndicatorArray.Size * (long)idxDate + (long)(IndicatorArray.Size * idxCode) + (long)idxIndicator;
                    // The offset is scaled by the marshalled size of EQVARIENT, which has to equal
                    // the native element size for the address to land on a cell boundary.
                    return new System.IntPtr(ValueArray.pEQVarient.ToInt64() + index * Marshal.SizeOf(typeof(EQVARIENT)));
                }
                return IntPtr.Zero;
            }

            // 取得指定位置对应的结果指针
            public IntPtr GetAt(UInt32 pos)
            {
                // pos is a flat position bounded by the product of the three label counts, not by
                // ValueArray.Size.
                if (pos >= CodeArray.Size * DateArray.Size * IndicatorArray.Size)
                {
                    return System.IntPtr.Zero;
                }
                else
                {
                    // Moves pos whole EQVARIENT elements past the base address.
                    return new System.IntPtr(ValueArray.pEQVarient.ToInt64() + pos * Marshal.SizeOf(typeof(EQVARIENT)));
                }
            }

            /// 返回数组
            /// 所有模型返回的数组，均进行了以证券为第一维，指标为第二维，日期为第三维的多维组合
            /// 我们将此数组，按照输入的证券、指标、日期顺序，编译为1维数组，证券是最外维，下标编号为第一顺序，
            /// 其次为指标，下标编号为中间顺序，最后为日期，下标编号为最末顺序，
            /// 开放的数据，全部都为简体中文信息，在使用数据时，请根据指针，自行用宽字符处理。
            public EQVARIENTARRAY ValueArray;
        }

        /// <summary>
        /// Pairs a native pointer with an element count; the methods above read only Size, for
        /// their bounds checks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQCHARARRAY
        {
            /// pCharArray
            public IntPtr pCharArray;

            /// Size
            public uint Size;

        };


        /// csq过程类型
        /// 返回数据区结构体
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EQCtrData
        {
            /// 行代码
            public int Row;

            /// 列代码
            public int Column;

            /// 标签指针
            /// 列数相同时：IndicatorArray 表示为日期字符串数组（包含了指向日期字符串数组）
            /// 行数相同时：IndicatorArray 表示为证券字符串数组（包含了指向证券字符串数组）
            public EQCHARARRAY IndicatorArray;


            // 取得指定（证券、指标、日期）的对应单元值的指针
            public IntPtr Operator(UInt32 idxRow, UInt32 idxColumn)
            {
                if (ValueArray.Size == 0)
                {
                    return System.IntPtr.Zero;
                }
                // Row and Column are signed ints while Size is unsigned, so the comparison is done
                // after both sides widen.
                if (ValueArray.Size != Row * Column)
                {
                    return System.IntPtr.Zero;
                }
                if (idxRow < Row && idxColumn < Column)
                {
                    // The layout is row-major, with each row spanning Column cells. Example: Row
                    // 3, Column 4, cell (row 2, column 1) gives 4*2 + 1 = 9.
                    long index = Column * idxRow + idxColumn;
                    return new System.IntPtr(ValueArray.pEQVarient.ToInt64() + index * Marshal.SizeOf(typeof(EQVARIENT)));
                }
                return IntPtr.Zero;
            }

            // 取得指定位置对应的结果指针
            public IntPtr GetAt(UInt32 pos)
            {
                // This bound is ValueArray.Size itself, unlike EQDATA.GetAt, which uses the
                // product of the label counts.
                if (pos >= ValueArray.Size)
                {
                    return System.IntPtr.Zero;
                }
                else
                {
                    return new System.IntPtr(ValueArray.pEQVarient.ToInt64() + pos * Marshal.SizeOf(typeof(EQVARIENT)));
                }
            }


            /// 返回数组
            /// 所有模型返回的数组，均进行了以证券为第一维，指标为第二维，日期为第三维的多维组合
            /// 我们将此数组，按照输入的证券、指标、日期顺序，编译为1维数组，证券是最外维，下标编号为第一顺序，
            /// 其次为指标，下标编号为中间顺序，最后为日期，下标编号为最末顺序，
            /// 开放的数据，全部都为简体中文信息，在使用数据时，请根据指针，自行用宽字符处理。
            public EQVARIENTARRAY ValueArray;
        }
    }
}
