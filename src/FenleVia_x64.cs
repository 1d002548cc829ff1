/*
 * Declares the enums and constants used in calls into a native x64 library, together with the
 * P/Invoke entry points of that library. OptionEnums groups the error codes and option values.
 * ApiC maps each native export to a static extern method. Most of these methods take strings and
 * enum values and return an EQErr; the callback-taking queries instead return an int and report
 * the error through an out parameter. Results come back as unmanaged pointers through out IntPtr
 * arguments. Callbacks are handed to native code as delegates, which managed code must keep
 * reachable for as long as native code may call them.
 */
using System;
using System.Runtime.InteropServices;

namespace BellaTec
{
    public class OptionEnums
    {
        /// <summary>
        /// This field is public static and neither const nor readonly, so any code in the process
        /// can reassign it and every reader sees the change.
        /// </summary>
        public static int MaxStringLength = 255;

        // 错误码
        public enum EQErr
        {
            /// <summary>
            /// The externs below return this enum directly, so any int the library returns becomes
            /// an EQErr, even when no member has that value. 0 is the only success value named
            /// here.
            /// </summary>
            EQERR_SECUSS                      = 0,
            /////////////////////////////////////////////////////////
            //               基础错误                               //
            /////////////////////////////////////////////////////////
            EQERR_BASE                        = 10000000,

            /// <summary>
            /// Shares 10000000 with EQERR_BASE, so Enum.ToString or a switch on that value cannot
            /// tell the two names apart. Which name ToString picks for a shared value is not
            /// defined by the runtime.
            /// </summary>
            EQERR_BASE_GENERAL                = 10000000,                 // 10000000 系统繁忙，请稍后重试

            // 基础错误
            EQERR_GET_TRADE_FAIL              = 10000001,                 // 10000001 获取接口实例指针失败

            /// <summary>
            /// Codes in the base group rise by one from 10000001 up to 10000018. Each is EQERR_BASE
            /// plus its position, so 10000002 is EQERR_BASE + 2.
            /// </summary>
            EQERR_INIT_OBTAIN_CLASS_FAIL      = 10000002,                 // 10000002 获取初始化资源类失败
            EQERR_NEW_MEM_FAIL                = 10000003,                 // 10000003 初始化对象失败
            EQERR_PARSE_DATA_ERR              = 10000004,                 // 10000004 数据解析出错
            EQERR_UNGZIP_DATA_FAIL            = 10000005,                 // 10000005 解压缩数据失败
            EQERR_UNKNOWN_ERR                 = 10000006,                 // 10000006 未知错误
            EQERR_FUNCTION_INTERNAL_ERR       = 10000007,                 // 10000007 新框架内部逻辑出错
            EQERR_OUTOF_BOUNDS                = 10000008,                 // 10000008 下标越界
            EQERR_NO_DATA                     = 10000009,                 // 10000009 没有获取到数据
            EQERR_SYSTEM_ERROR                = 10000010,                 // 10000010 系统错误
            EQERR_SERVERLIST_ERROR            = 10000011,                 // 10000011 错误的serverList值
            EQERR_OPERATION_FAILURE           = 10000012,            // 10000012 操作失败
            EQERR_SERVICE_ERROR               = 10000013,               // 10000013	服务异常，请稍后重新尝试
            EQERR_GETSERVERLIST_FAIL          = 10000014,         // 10000014	无可用Server
            EQERR_SERVICE_TIMEOUT             = 10000015,             // 10000015	服务器连接超时，请检查网络环境
            EQERR_FREQUENCY_OVER              = 10000016,            // 10000016	服务请求超出频次限制
            EQERR_OVERSEAS_IP_RESTRICTED      = 10000017,		// 10000017	海外IP禁止调用API
            EQERR_POP_GROUP_NOT_SUPPORT       = 10000018,            // 10000018	该合并组不支持推送

            /////////////////////////////////////////////////////////
            //               账号相关基础错误                       //
            /////////////////////////////////////////////////////////
            EQERR_BASE_ACCOUT                 = 10001000,

            /// <summary>
            /// For every value listed here, (code − 10000000) / 1000 in integer division gives the
            /// group: 0 for base, 1 for account, 2 for network and 3 for parameters. For example,
            /// 10001001 gives 1. This works because no group has more than 28 members above its
            /// base.
            /// </summary>
            EQERR_NO_LOGIN                    = 10001001,                 // 10001001 账户未登陆
            EQERR_USERNAMEORPASSWORD_ERR      = 10001002,                 // 10001002	账号或密码错误
            EQERR_NO_ACCESS                   = 10001003,                 // 10001003	没有此服务使用权限
            EQERR_ACCESS_EXPIRE               = 10001004,                 // 10001004	使用权限到期
            EQERR_GETUSERINFO_FAIL            = 10001005,                 // 10001005	获取用户信息失败，请重新尝试
            EQERR_DLLVESION_EXPIRE            = 10001006,                 // 10001006	DLL版本失效
            EQERR_NO_LV2_ACCESS               = 10001007,            // 10001007	没有高频行情使用权限
            EQERR_LV2_ACCESS_EXPIRE           = 10001008,            // 10001008	高频行情使用权限到期
            EQERR_LOGIN_COUNT_LIMIT           = 10001009,            // 10001009	登陆人数超出限制
            EQERR_LOGIN_FAIL                  = 10001010,                   // 10001010 登录失败,请检查账号密码或网络连接
            EQERR_LOGIN_DISCONNECT            = 10001011,             // 10001011	账户被登出，请检查是否重复登录或账户异常
            EQERR_ACCESS_INSUFFICIENCE        = 10001012,            // 10001012	查询额度不足
            EQERR_IS_LOGIN                    = 10001013,            // 10001013	账户已登录,请勿再次调用登录接口
            EQERR_NEED_ACTIVATE               = 10001014,            // 10001014	激活时出错
            EQERR_LOGIN_SERVICE_ERR           = 10001015,        // 10001015	登陆服务异常，请重新登陆
            EQERR_IS_MANUAL_ACTIVATE          = 10001016,          // 10001016 已激活，不需要手动激活
            EQERR_NOTNEED_MANUAL_ACTIVATE     = 10001017,            // 10001017	无需手动激活
            EQERR_MANUAL_ACTIVATE_FAIL        = 10001018,            // 10001018	手动激活失败
            EQERR_DIFFRENT_DEVICE             = 10001019,                   // 10001019	账户多处登录
            EQERR_USERINFO_EXPIRED            = 10001020,                   // 10001020	用户信息已过期
            EQERR_QUOTE_LOGIN_FAIL            = 10001021,               // 10001021 实时行情服务登录失败
            EQERR_QUOTE_FLOW_FAIL             = 10001022,                // 10001022 实时行情服务流量不足
            /// <summary>
            /// This code and the few after it have no number in their trailing comment, but their
            /// values still continue the account sequence by one, ending at 10001028.
            /// </summary>
            EQERR_INFOQUERY_LOGIN_FAIL        = 10001023,                 //infoQuery 专用
            EQERR_INFOSUB_LOGIN_FAIL          = 10001024,                   //infoSub 专用
            EQERR_INFO_FLOW_FAIL              = 10001025,                      // 10001025 悉智数据服务流量不足
            EQERR_SMS_INVALIED                = 10001026,                //悉智沙盘相关错误，验证码填写无效
            EQERR_CHQQUOTE_LOGIN_FAIL         = 10001027,             // 10001027 头寸查询服务登录失败
            EQERR_CHQQUOTE_ACCESS_FAIL        = 10001028,            // 10001028 头寸查询服务没有使用权限或到期

            /////////////////////////////////////////////////////////
            //               网络相关基础错误                       //
            /////////////////////////////////////////////////////////
            EQERR_BASE_NET                    = 10002000,

            /// <summary>
            /// Network codes run from 10002001 to 10002016 with no gaps. (10002008 − 10000000) /
            /// 1000 = 2 places 10002008 in this group.
            /// </summary>
            EQERR_SOCKET_ERR                  = 10002001,                 // 10002001 网络状态异常，请检查网络连接状态
            EQERR_CONNECT_FAIL                = 10002002,               // 10002002 连接服务器失败,请检查网络连接状态
            EQERR_CONNECT_TIMEOUT             = 10002003,            // 10002003	连接服务器超时,请检查网络连接状态
            EQERR_RECVCONNECTION_CLOSED       = 10002004,      // 10002004	接收数据时,网络链路关闭
            EQERR_SENDSOCK_FAIL               = 10002005,            // 10002005	发送数据时,网络链路异常
            EQERR_SENDSOCK_TIMEOUT            = 10002006,        // 10002006	发送数据时超时
            EQERR_RECVSOCK_FAIL               = 10002007,            // 10002007	接受数据时,网络链路异常
            EQERR_RECVSOCK_TIMEOUT            = 10002008,        // 10002008	接收数据时超时
            EQERR_QUOTE_RECONNECT_FAIL        = 10002009,        // 10002009	实时行情服务重新连接失败
            EQERR_HTTP_FAIL                   = 10002010,               // 10002010 从服务器获取数据失败，请稍后重试
            EQERR_WAIT_NET_RES_TIMEOUT        = 10002011,        // 10002011	等待网络返回数据超时
            EQERR_QUOTE_RECONNECT             = 10002012,           // 10002012 实时行情服务重连中……
            EQERR_INFO_RECONNECT              = 10002013,             // 10002013 悉智数据服务重连中……
            EQERR_INFO_RECONNECT_FAIL         = 10002014,        // 10002014	悉智数据服务重新连接失败
            EQERR_CHQQUOTE_RECONNECT_FAIL     = 10002015,    // 10002015 头寸查询服务重新连接失败
            EQERR_CHQQUOTE_RECONNECT          = 10002016,         // 10002016 头寸查询服务重连中……	

            /////////////////////////////////////////////////////////
            //               参数相关基础错误                       //
            /////////////////////////////////////////////////////////
            EQERR_BASE_PARAM                  = 10003000,

            /// <summary>
            /// Parameter codes run from 10003001 to 10003026 with no gaps, continuing one by one
            /// from EQERR_BASE_PARAM.
            /// </summary>
            EQERR_INPARAM_EMPTY               = 10003001,                 // 10003001 输入参数为空
            EQERR_OUTPARAM_EMPTY              = 10003002,                 // 10003002 输出参数为空
            EQERR_PARAM_ERR                   = 10003003,                 // 10003003 参数错误
            EQERR_START_DATE_ERR              = 10003004,                 // 10003004 开始日期填写错误
            EQERR_END_DATE_ERR                = 10003005,                 // 10003005 结束日期填写错误
            EQERR_START_BIGTHAN_END           = 10003006,            // 10003006	开始日期大于结束日期
            EQERR_DATE_ERR                    = 10003007,                 // 10003007 日期参数错误
            EQERR_CODE_INVALIED               = 10003008,                 // 10003008 证券代码错误：不存在的证券代码
            EQERR_CODE_REPEAT                 = 10003009,                 // 10003009 证券代码重复：请求证券存在重复代码
            EQERR_INDICATOR_INVALIED          = 10003010,            // 10003010	指标不存在或使用方法错误
            EQERR_USERNAME_EMPTY              = 10003011,                 // 10003011 用户名为空
            EQERR_PASSWORD_EMPTY              = 10003012,                 // 10003012 密码为空
            EQERR_TO_UPPER_LIMIT              = 10003013,                 // 10003013 请求数据超出上限   
            EQERR_MIXED_INDICATOR             = 10003014,           // 10003014	请求指标中混杂了权限不支持的指标
            EQERR_INDICATOR_TO_UPPER_LIMIT    = 10003015, //请求指标数量超过上限
            EQERR_BEYOND_DATE_SUPPORT         = 10003016, //请求时间超出支持范围
            EQERR_BASE_LESS_THAN_END          = 10003017,   // 	指标基准日期应小于开始日期
            EQERR_MIXED_CODES_MARKET          = 10003018,   // 10003018 请求代码中混杂了权限不支持的市场
            EQERR_NO_SUPPORT_CODES_MARKET     = 10003019,     // 10003019 请求代码均是权限不支持的市场
            EQERR_ORDER_TO_UPPER_LIMIT        = 10003020,   // 10003020 委托数量超上限
            EQERR_NO_SUPPORT_ORDERINFO        = 10003021,   // 10003021 存在不支持的委托类型
            EQERR_INDICATOR_REPEAT            = 10003022,   // 10003022 请求指标重复
            EQERR_INFOBKCODE_INVALIED         = 10003023,        // 悉智沙盘专用, 见infotable
            EQERR_INFOSIZE_TOOLARGE           = 10003024,          // 悉智沙盘专用, 见infotable
            EQERR_INFO_SEARCH_NODATA          = 10003025,         // 悉智沙盘专用, 见infotable
            EQERR_INFOBKCODE_REPEAT           = 10003026,          // 悉智沙盘专用, 见infotable
        }

        //系统语言类
        public enum EQLangType 
        {
            /// <summary>
            /// ZH_CN is 0 and EN_US takes 1 implicitly. geterrstring defaults its language argument
            /// to EN_US.
            /// </summary>
            ZH_CN = 0,                  // 简体中文
            EN_US,                      // 英文
        }

        //系统日志打印类
        public enum EQLogLevel
        {
            /// <summary>
            /// Starts at 1, so the default value 0 of this type has no name.
            /// </summary>
            eLog_Debug = 1,
            eLog_Info = 2,
            eLog_Error = 3
        }

        /// <summary>
        /// 操作方向相关类好
        /// </summary>
        public enum OperateType
        {
            /// <summary>
            /// DEFAULT is 0 and the rest are numbered implicitly, so BUY is 1 and REDEMPTION is 4.
            /// Inserting a member would shift every later value that reaches native code.
            /// </summary>
            DEFAULT = 0,               //默认值
            BUY,                //开仓
            SELL,               //平仓
            PURCHASE,           //申购
            REDEMPTION          //赎回
        }

        /// <summary>
        /// 判断是否强制重新登录的类型
        /// </summary>
        public enum ForceLogin
        {
            /// <summary>
            /// YES takes the value 1 implicitly.
            /// </summary>
            NO = 0, // 不强制重登陆
            YES     // 强制重登陆
        }


        /// 不复权：1  向前复权：2  向后复权：3 
        public enum AdjustFlag
        {
            /// <summary>
            /// Only NO is set explicitly. AFTER and BEFORE take 2 and 3 by implicit numbering,
            /// matching the 1, 2, 3 listed above.
            /// </summary>
            NO = 1,     // 不复权
            AFTER,    // 向前复权
            BEFORE    //向后复权
        }

        /// 返回指定货币类型
        public enum CurType
        {
            /// <summary>
            /// Numbered 1 to 4. default(CurType) is 0 and has no name.
            /// </summary>
            DEFAULT = 1,    //缺省
            RMB,            //默认货币：当日货币
            MY,             //马来西亚货币：马币
            GB              //港币
        }

        /// 返回按时间排序的数据是否升序或倒序
        public enum Order
        {
            /// <summary>
            /// ASC is 1 and DESC is 2. The value 0 has no name.
            /// </summary>
            ASC = 1,    // 升序
            DESC        // 倒序
        }

        /// 返回数据周期
        public enum Period
        {
            /// <summary>
            /// Numbered 1 to 4, from DAY to YEAR.
            /// </summary>
            DAY = 1,        //日
            WEEK,           //周
            MONTH,          //月
            YEAR            //年
        }

        /// 返回复权价或不复权价
        public enum PriceType
        {
            /// <summary>
            /// NETPRICE is 1 and FULLPRICE takes 2.
            /// </summary>
            NETPRICE = 1,       //不复权价
            FULLPRICE       // 复权价
        }

        /// 查延时
        public enum TestLatency
        {
            NO = 0, // 不查询
            YES     // 查询
        }

        /// <summary>
        /// 市场类型
        /// </summary>
        public enum Market
        {
            /// <summary>
            /// Position fixes each value: CNSESH is 0 and CNSZ00 is 12. Reordering or inserting a
            /// member changes the integer that every later member maps to.
            /// </summary>
            CNSESH = 0,   // 上交所
            CNSESZ,       // 深交所    
            HKSE00,       // 香港交易所
            USSE00,       // 美国交易所
            USSEND,       // 美国交易所：那斯达克（Nasdaq)  
            USSENY,       // 美国交易所：纽约（NYSE)  
            CNIBBD,       // "中国银行间市场":CNIBBD 
            CNFEBC,       //  中经期货现货市场（代币交易）
            CNFEDC,         //中经期货模拟市场（代币交易）
            CNFESF,         //中经期货实盘市场（存管行交易）
            CNFEZC,         //中经期货正式市场（代币交易）
            CNFF00,       //中金所
            CNSZ00   // 深交所全球指数
        }


        /// 推送方式
        public enum Pushtype
        {
            /// <summary>
            /// ADD is 0, ALL is 1 and ADD2 is 2.
            /// </summary>
            ADD = 0,    //推新数据
            ALL,        //推全部数据
            ADD2        // 连续
        }

        //系统错误类型
        public enum EQMsgType
        {
            /// <summary>
            /// Numbered 0 to 3 by position, with Type_Err as the default value 0.
            /// </summary>
            Type_Err = 0,                           //错误消息
            Type_Response,                          //应答消息(后续不会收到相同RequestID的消息）
            Type_PartialResponse,                   //分段应答消息（后续还会续到相同RequestID的消息）	
            Type_Others                             //其他消息
        }

        //数据类型
        [Serializable]
        public enum EQVarType
        {
            /// <summary>
            /// Every member is numbered explicitly from 0 to 14, so reordering the lines would not
            /// change any value.
            /// </summary>
            Type_Null = 0,                          //Non-existent or uninitialized
            Type_Char = 1,
            Type_Byte = 2,
            Type_Bool = 3,
            Type_Short = 4,
            Type_Ushort = 5,
            Type_Int = 6,
            Type_Uint = 7,
            Type_Int64 = 8,
            Type_Uint64 = 9,
            Type_Float = 10,
            Type_Double = 11,
            Type_ByteArray = 12,
            Type_AsciiString = 13,
            Type_UnicodeString = 14

        }

        /// 资讯查询方式
        public enum CfnMode
        {
            /// <summary>
            /// Passed by value to cfn as its int value, 1 or 2.
            /// </summary>
            StartToEnd = 1,     // 起止日期
            EndCount            // 截止日期及条数
        }

        /// 代理类型
        public enum ProxyType
        {
            /// <summary>
            /// Passed to setproxy as its int value. NONE is 0 and SOCK5 is 4.
            /// </summary>
            NONE = 0,
            HTTP,
            HTTPS,
            SOCK4,
            SOCK5
        }

    }

    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly. Each member is a static
    /// extern bound by DllImport to the library at strPath, which the runtime loads on the first
    /// call to any of them.
    /// </summary>
    class ApiC
    {

        //对外数据接口定义
        private const string strPath = "lib\\FenleViaAPI_x64.dll";

        // x64+v2.5.2
        /* 函 数：EQErr start (const void* pLoginInfo, const char* options, ILogCallback pCallback)
         * 功  能：终端登陆，充值登陆后操作函数之前中调用，必需先成功调用。
         * 参  数：
         *      pLoginInfo: EQLOGININFO类型指针，账号密码信息，当该指针值为GetLoginInfo()或NULL时，从系统登陆框获取登陆信息，否则在该结构体传入登陆信息
         *      option: CAPI44Start选填字段合集
         *      pCallback: ILogCallback 函数指针。
         * 返回值：错误码
         * */
        [DllImport(strPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr start(IntPtr pLoginInfo, string options, [MarshalAs(UnmanagedType.FunctionPtr)] Structs.ILogCallback pCallback);

        // x64+v2.5.2
        /* 函 数：EQErr stop()
         * 功  能：终端登出。
         * 参  数：
         * 返回值：错误码
         */
        [DllImport(strPath, EntryPoint = "stop")]
        public static extern OptionEnums.EQErr stop();

        /// <summary>
        /// Like most query externs here, its strings use default marshalling, which on Windows
        /// converts them to ANSI code-page text. The result comes back only as the raw pointer in
        /// pEqData, which managed code has to read itself.
        /// </summary>
        [DllImport(strPath, EntryPoint = "csd", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr csd(string codes, string indicators, string startDate, string endDate, string options, out IntPtr pEqData);

        /// <summary>
        /// Same shape as csd, but without a date range.
        /// </summary>
        [DllImport(strPath, EntryPoint = "css", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr css(string codes, string indicators, string options, out IntPtr pEqData);

        /// <summary>
        /// Takes only dates and options, with the result again returned as a raw pointer.
        /// </summary>
        [DllImport(strPath, EntryPoint = "tradedates", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr tradedates(string startDate, string endDate, string options, out IntPtr pEqData);

        [DllImport(strPath, EntryPoint = "sector", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr sector(string pukeyCode, string tradeDate, string options, out IntPtr pEqData);

        /// <summary>
        /// offDay is a plain 32-bit int passed by value.
        /// </summary>
        [DllImport(strPath, EntryPoint = "getdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr getdate(string tradeDate, int offDay, string options, out IntPtr pEqData);

        /// <summary>
        /// The marshaller passes the IntPtr through unchanged and does no checking of it.
        /// </summary>
        [DllImport(strPath, EntryPoint = "releasedata", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr releasedata(IntPtr pEqData);

        /// <summary>
        /// Returns an int rather than an EQErr, and the error code comes back in nErrorID, so both
        /// must be checked. The IDataCallback delegate becomes a native function pointer. If
        /// nothing managed keeps the delegate referenced, the garbage collector may collect it
        /// while native code still holds the pointer. pUserParam is passed through as an opaque
        /// pointer.
        /// </summary>
        [DllImport(strPath, EntryPoint = "csq", CallingConvention = CallingConvention.Cdecl)]
        public static extern int csq(string codes, string indicators, string options, Structs.IDataCallback pCallback, IntPtr pUserParam, out OptionEnums.EQErr nErrorID);

        /// <summary>
        /// No calling convention is named. On x64 there is a single native convention, so this
        /// matches the Cdecl declarations.
        /// </summary>
        [DllImport(strPath, EntryPoint = "csqcancel")]
        public static extern OptionEnums.EQErr csqcancel(int serialID);

        /// <summary>
        /// Declared to return IntPtr rather than string, so the marshaller does not try to free the
        /// native text. The caller converts it, for example with Marshal.PtrToStringAnsi. The
        /// default lang argument is filled in at each C# call site.
        /// </summary>
        [DllImport(strPath, EntryPoint = "geterrstring", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr geterrstring(OptionEnums.EQErr errcode, OptionEnums.EQLangType lang = OptionEnums.EQLangType.EN_US);

        /// <summary>
        /// The delegate-lifetime rule described for csq also applies to the callback registered
        /// here.
        /// </summary>
        [DllImport(strPath, EntryPoint = "setcallback")]
        public static extern OptionEnums.EQErr setcallback(Structs.IDataCallback pCallback);

        /// <summary>
        /// Same parameter shape as csd: codes, indicators, a date range, options and an out
        /// pointer.
        /// </summary>
        [DllImport(strPath, EntryPoint = "csc", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr csc(string codes, string indicators, string startDate, string endDate, string options, out IntPtr pEqData);

        /// <summary>
        /// Like csq, this returns an int and reports its error through nErrorID, here with a start
        /// and end date added.
        /// </summary>
        [DllImport(strPath, EntryPoint = "cst", CallingConvention = CallingConvention.Cdecl)]
        public static extern int cst(string codes, string indicators, string startDate, string endDate, string options, Structs.IDataCallback pCallback, IntPtr pUserParam, out OptionEnums.EQErr nErrorID);

        /// <summary>
        /// Returns its result through pEqCtrData rather than pEqData, but it is still a raw
        /// pointer.
        /// </summary>
        [DllImport(strPath, EntryPoint = "ctr", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr ctr(string ctrName, string indicators, string options, out IntPtr pEqCtrData);

        [DllImport(strPath, EntryPoint = "cfc", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cfc(string codes, string indicators, string options, out IntPtr pEqCfcData);

        [DllImport(strPath, EntryPoint = "cec", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cec(string codes, string options, out IntPtr pEqCtrData);

        /// <summary>
        /// Has the same inputs as csq but no callback. The result comes back synchronously through
        /// pEqData.
        /// </summary>
        [DllImport(strPath, EntryPoint = "csqsnapshot", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr csqsnapshot(string codes, string indicators, string options, out IntPtr pEqData);

        /// <summary>
        /// Adds a conditions string before options. Otherwise it follows the css pattern.
        /// </summary>
        [DllImport(strPath, EntryPoint = "cps", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cps(string codes, string indicators, string conditions, string options, out IntPtr pEqData);

        /// <summary>
        /// Returns void, so this call reports no failure to managed code.
        /// </summary>
        [DllImport(strPath, EntryPoint = "setserverlistdir", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setserverlistdir(string dirPath);

        /// <summary>
        /// Without a MarshalAs attribute, the delegate is still marshalled as a function pointer,
        /// since that is the default for delegate parameters.
        /// </summary>
        [DllImport(strPath, EntryPoint = "manualactivate", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr manualactivate(IntPtr pLoginInfo, string options, Structs.ILogCallback pCallback);

        /// <summary>
        /// bool is marshalled by default as a 4-byte Win32 BOOL. proxyPort is an unsigned 16-bit
        /// value, so ports run from 0 to 65535.
        /// </summary>
        [DllImport(strPath, EntryPoint = "setproxy", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr setproxy(OptionEnums.ProxyType type, string proxyip, ushort proxyPort, bool verify, string proxyUser, string proxyPwd);

        [DllImport(strPath, EntryPoint = "pquery", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr pquery(string options, out IntPtr pEqData);

        /// <summary>
        /// The caller supplies the unmanaged buffer in pOrderInfo and a size in orderInfoSize. The
        /// marshaller copies nothing, so the buffer must stay valid for the whole call.
        /// </summary>
        [DllImport(strPath, EntryPoint = "porder", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr porder(IntPtr pOrderInfo, int orderInfoSize, string combinCode, string remark, string options);

        [DllImport(strPath, EntryPoint = "edb", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr edb(string edbIDs, string options, out IntPtr pEqData);

        [DllImport(strPath, EntryPoint = "edbquery", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr edbquery(string edbIDs, string indicators, string options, out IntPtr pEqData);

        /// <summary>
        /// initialFound is a C# long, a 64-bit integer on every platform.
        /// </summary>
        [DllImport(strPath, EntryPoint = "pcreate", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr pcreate(string combinCode, string combinName, long initialFound, string remark, string options);

        [DllImport(strPath, EntryPoint = "pdelete", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr pdelete(string combinCode, string options);

        [DllImport(strPath, EntryPoint = "preport", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr preport(string combinCode, string indicator, string options, out IntPtr pEqData);

        [DllImport(strPath, EntryPoint = "cmc", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cmc(string codes, string indicators, string startDate, string endDate, string options, out IntPtr pEqData);

        [DllImport(strPath, EntryPoint = "chmc", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr chmc(string codes, string indicators, string startDate, string endDate, string options, out IntPtr pEqData);

        /// <summary>
        /// Because num is passed by ref, C# requires it to be assigned before the call, and native
        /// code may overwrite it in place.
        /// </summary>
        [DllImport(strPath, EntryPoint = "tradedatesnum", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr tradedatesnum(string startDate, string endDate, string options, ref int num);

        /// <summary>
        /// mode crosses as the int value of CfnMode, so only 1 and 2 are named.
        /// </summary>
        [DllImport(strPath, EntryPoint = "cfn", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cfn(string codes, string content, OptionEnums.CfnMode mode, string options, out IntPtr pEqData);

        [DllImport(strPath, EntryPoint = "cfnquery", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cfnquery(string options, out IntPtr pEqData);

        /// <summary>
        /// Follows the csq pattern: an int result, the error in nErrorID, and a callback delegate
        /// that must stay reachable.
        /// </summary>
        [DllImport(strPath, EntryPoint = "cnq", CallingConvention = CallingConvention.Cdecl)]
        public static extern int cnq(string codes, string content, string options, Structs.IDataCallback pCallback, IntPtr pUserParam, out OptionEnums.EQErr nErrorID);

        [DllImport(strPath, EntryPoint = "cnqcancel")]
        public static extern OptionEnums.EQErr cnqcancel(int serialID);

        /// <summary>
        /// opCash crosses as a 64-bit double and the date as a string.
        /// </summary>
        [DllImport(strPath, EntryPoint = "pctransfer", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr pctransfer(string combinCode, string transferdirect, string date, double opCash, string remark, string options);

        [DllImport(strPath, EntryPoint = "cses", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr cses(string blockCodes, string indicators, string options, out IntPtr pEqData);

        /// <summary>
        /// Same pattern as csq, but keyed by blockCodes. Its int result pairs with chqcancel's int
        /// parameter in type.
        /// </summary>
        [DllImport(strPath, EntryPoint = "chq", CallingConvention = CallingConvention.Cdecl)]
        public static extern int chq(string blockCodes, string indicators, string options, Structs.IDataCallback pCallback, IntPtr pUserParam, out OptionEnums.EQErr nErrorID);

        [DllImport(strPath, EntryPoint = "chqcancel")]
        public static extern OptionEnums.EQErr chqcancel(int serialID);

        /// <summary>
        /// Synchronous form with the same inputs as chq and no callback.
        /// </summary>
        [DllImport(strPath, EntryPoint = "chqsnapshot", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr chqsnapshot(string blockCodes, string indicators, string options, out IntPtr pEqData);

        /// <summary>
        /// Returns its result through pEqCtrData like ctr, keyed by a function name string.
        /// </summary>
        [DllImport(strPath, EntryPoint = "datastatistics", CallingConvention = CallingConvention.Cdecl)]
        public static extern OptionEnums.EQErr datastatistics(string funcname, string indicators, string options, out IntPtr pEqCtrData);

    }
}
