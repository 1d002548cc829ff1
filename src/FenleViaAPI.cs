/*
 * Wraps a native data-service API, reached through ApiC, for .NET callers. Each query comes in two
 * forms. A raw overload hands back the native result pointer. A decoding overload turns the native
 * EQDATA or EQCtrData block into a BrileNia whose DataArray is indexed [code, indicator, date], or
 * [indicator, row, 0] for table results, and then returns the block through releasedata. Decoding
 * walks the native EQCHAR arrays with IntPtrToStruct, copies each entry's bytes minus the trailing
 * byte, and converts every cell with ConvertEqvalueToObject. The convenience subscriptions csq,
 * cst and chq register static delegates whose callbacks decode each pushed message and append it
 * to shared static lists, each list under its own lock. Almost every wrapper swallows managed
 * exceptions and reports EQERR_BASE or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using static BellaTec.OptionEnums;
using static BellaTec.Structs;

namespace BellaTec
{
    /// <summary>
    /// Static facade with no instance state; the only shared state is the three stored callback
    /// delegates, the three public result lists and the lock objects declared beside the methods
    /// that use them.
    /// </summary>
    public class FenleViaAPI
    {
        /// <summary>
        /// Splits options into credentials and everything else. Only when both credentials are
        /// non-empty does it pack them into an unmanaged EQLOGININFO block. It then starts the
        /// native layer with the remaining options prefixed by LANGUAGEVERSION=1300 and returns the
        /// native error code, or EQERR_BASE if any managed exception occurs along the way.
        /// </summary>
        public static EQErr start(string options, ILogCallback pLogCallback)
        {
            // The bare catch below covers parsing, marshalling and the native call alike, so a
            // caller cannot tell a bad option string from a native failure except by the returned
            // code.
            try
            {
                // Both credentials default to empty; if either stays empty no login block is built
                // and IntPtr.Zero goes to the native start instead.
                string strUserName = string.Empty;
                string strPassWord = string.Empty;
                string elseOptions = string.Empty;
                if (!string.IsNullOrEmpty(options))
                {
                    // Empty entries are dropped, so "a=1,,b=2" yields two entries. Example:
                    // "UserName=u1, PassWord=p1,TestLatency=1" gives strUserName "u1", strPassWord
                    // "p1" and elseOptions "TestLatency=1".
                    string[] arOption = options.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (arOption != null)
                    {
                        foreach (string strOption in arOption)
                        {
                            // Matching trims and lower-cases the entry, so " USERNAME=x" matches.
                            // Any entry that merely begins with these letters, such as
                            // "usernamex=1", is also taken as the user name, and the same prefix
                            // rule applies to password.
                            if (strOption.Trim().ToLower().StartsWith("username"))
                            {
                                // IndexOf finds the first '=', so the value may itself contain
                                // '='. With no '=' at all IndexOf returns -1 and Substring(0)
                                // keeps the whole untrimmed entry as the value.
                                int idx = strOption.IndexOf("=");
                                strUserName = strOption.Substring(idx + 1);
                            }
                            else if (strOption.Trim().ToLower().StartsWith("password"))
                            {
                                int idx = strOption.IndexOf("=");
                                strPassWord = strOption.Substring(idx + 1);
                            }
                            else
                            {
                                // Unrecognised entries are rejoined with commas in their original
                                // order and with their original spacing; every append adds a
                                // leading comma, and the first one is stripped once after the
                                // loop.
                                elseOptions = elseOptions + "," + strOption;
                            }
                        }
                        // Strips only the single comma put in front by the first append; the
                        // commas between later entries stay, e.g. ",a=1,b=2" becomes "a=1,b=2".
                        if (elseOptions.StartsWith(","))
                        {
                            elseOptions = elseOptions.Substring(1);
                        }
                    }
                    else
                    {
                        elseOptions = options;
                    }
                }
                // IntPtr.Zero means no login block; Marshal.FreeHGlobal ignores IntPtr.Zero, so
                // the free after the native call can run unconditionally.
                IntPtr loginInfo = IntPtr.Zero;
                if (!string.IsNullOrEmpty(strUserName) && !string.IsNullOrEmpty(strPassWord))
                {
                    EQLOGININFO info = new EQLOGININFO();
                    info.UserName = strUserName;
                    info.Password = strPassWord;
                    // Allocates unmanaged memory sized to the marshalled EQLOGININFO layout and
                    // copies the struct into it; false tells StructureToPtr not to free prior
                    // contents, of which freshly allocated memory has none.
                    loginInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(EQLOGININFO)));
                    Marshal.StructureToPtr(info, loginInfo, false);
                }

                // The fixed LANGUAGEVERSION=1300 entry always comes first. With no other options
                // the string ends in a trailing comma, e.g. "LANGUAGEVERSION=1300,", and with
                // "TestLatency=1" left over it is "LANGUAGEVERSION=1300,TestLatency=1".
                EQErr err = ApiC.start(loginInfo, "LANGUAGEVERSION=1300," + elseOptions, pLogCallback);
                // The login block is freed as soon as the native call returns, so its memory is
                // valid for the native side only during the call to start.
                Marshal.FreeHGlobal(loginInfo);
                return err;
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Forwards to the native stop and reports EQERR_BASE if a managed exception occurs.
        /// </summary>
        public static EQErr stop()
        {
            try
            {
                return ApiC.stop();
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Passes a caller-built login pointer straight through. Unlike start, nothing is allocated
        /// or freed here, so the caller keeps ownership of loginInfo and of the memory it points
        /// to.
        /// </summary>
        public static EQErr manualactivate(IntPtr loginInfo, string options, ILogCallback pLogCallback)
        {
            try
            {
                return ApiC.manualactivate(loginInfo, options, pLogCallback);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Decodes a date-series query into a BrileNia where DataArray[i, j, k] holds code i,
        /// indicator j and date k. A native error sets DataFlag ERROR, stores the code in
        /// ExceptionInfo and nulls DataArray. A decoding exception sets EXCEPTION with the
        /// exception text.
        /// </summary>
        public static BrileNia csd(string codes, string indicators, string startDate, string endDate, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            try
            {

                // If ApiC.csd itself throws, nothing here catches it; the finally block still
                // releases and the exception then reaches the caller.
                EQErr eQErr = ApiC.csd(codes, indicators, startDate, endDate, options, out pEqData);
                // Only the exact success code leads to decoding; every other EQErr value takes the
                // ERROR branch, including informational codes.
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        // Copies the native header into a managed EQDATA. The three EQCHAR arrays
                        // it points to are read next, each with its own element count taken from
                        // the header.
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        // Each call returns one EQCHAR per name, read consecutively from
                        // pCharArray. A null return from IntPtrToStruct surfaces below as an
                        // exception on .Count and ends in the EXCEPTION flag.
                        List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                        List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);

                        // The array's dimensions follow the three lists: 2 codes, 3 indicators and
                        // 5 dates give a 2×3×5 array of 30 cells, all filled by the nested loops.
                        brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                        for (int i = 0; i < CodeArray.Count; i++)
                        {
                            // Size is treated as including a one-byte terminator, which is
                            // dropped: an entry with Size 7 copies 6 bytes. A Size of 0 makes the
                            // length -1, which throws and lands in the catch below.
                            byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                            Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                            // Encoding.Default is the system ANSI code page on .NET Framework and
                            // UTF-8 on .NET Core and later, so how non-ASCII names decode depends
                            // on the runtime in use.
                            string strCode = Encoding.Default.GetString(CodeBytes);

                            for (int j = 0; j < IndicatorArray.Count; j++)
                            {
                                // The indicator name is decoded inside the code loop, so each
                                // code's pass re-reads the same native bytes and produces the same
                                // string.
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int k = 0; k < DateArray.Count; k++)
                                {
                                    byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                    Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                    string strDate = Encoding.Default.GetString(DateBytes);

                                    // Operator(i, j, k) yields the native cell pointer for this
                                    // position. ConvertEqvalueToObject turns it into a boxed value
                                    // plus its .NET type, and a zero pointer becomes "" typed as
                                    // string.
                                    object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                    // Every element carries its own code, indicator and date
                                    // labels, so a consumer can read a single cell without
                                    // consulting the name lists.
                                    brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                }
                            }
                        }
                        // SUCCESS is set only after every cell is filled; an exception part-way
                        // leaves the partly filled array in place alongside DataFlag EXCEPTION.
                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    // ExceptionInfo receives the EQErr value itself rather than a message;
                    // geterrstring can turn it into text in either language.
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                // Unlike the other decoding methods, this release runs whatever the native call
                // returned, including on an error code.
                FenleViaAPI.releasedata(pEqData);
            }

            return brileNia;
        }

        /// <summary>
        /// Raw form. It hands the native result pointer to the caller, who then owns it and
        /// releases it through releasedata as the decoding overload does. pEqData is zeroed first
        /// so that a managed exception still leaves a defined out value next to EQERR_BASE.
        /// </summary>
        public static EQErr csd(string codes, string indicators, string startDate, string endDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.csd(codes, indicators, startDate, endDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Serialises css calls across threads; among the decoding methods only css, cses and
        /// chqsnapshot take a lock of their own.
        /// </summary>
        static readonly object lockCss = new object();
        /// <summary>
        /// Same decoding as csd for a query without date arguments, run under lockCss. Whatever
        /// date list the native result reports still forms the third dimension, so DataArray stays
        /// [codes, indicators, dates].
        /// </summary>
        public static BrileNia css(string codes, string indicators, string options)
        {
            lock (lockCss)
            {
                BrileNia brileNia = new BrileNia();
                IntPtr pEqData = IntPtr.Zero;

                // Starts at EQERR_SECUSS so the finally block skips the release only when the
                // native call returned a real error code. If ApiC.css throws before assigning, the
                // check still sees success and releasedata receives IntPtr.Zero.
                EQErr eQErr = EQErr.EQERR_SECUSS;
                try
                {
                    eQErr = ApiC.css(codes, indicators, options, out pEqData);
                    // A non-success code skips decoding entirely; no native block is read or
                    // released on that path.
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        try
                        {
                            // Reading the header and all names happens inside the inner try, so
                            // any marshalling failure from here on is reported through DataFlag
                            // rather than thrown.
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            // The lists are read in code, date, indicator order here, but the
                            // array below still uses [code, indicator, date]; the read order has
                            // no effect on layout.
                            List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    for (int k = 0; k < DateArray.Count; k++)
                                    {
                                        byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                        Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                        string strDate = Encoding.Default.GetString(DateBytes);

                                        // Cells are converted without checking the pointer first,
                                        // relying on ConvertEqvalueToObject to return "" for
                                        // IntPtr.Zero.
                                        object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                        brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                    }
                                }
                            }
                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                        catch (Exception ex)
                        {
                            brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                            brileNia.ExceptionInfo = ex.ToString();
                        }
                    }
                    else
                    {
                        // The ERROR branch nulls DataArray explicitly, so callers can test
                        // DataArray for null after a native failure.
                        brileNia.ExceptionInfo = eQErr;
                        brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                        brileNia.DataArray = null;
                    }
                }
                finally
                {
                    // Release only when the native call reported success; on an error code the out
                    // pointer is left untouched.
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        FenleViaAPI.releasedata(pEqData);
                    }
                }

                return brileNia;

            }

        }

        /// <summary>
        /// Raw css with the same ownership contract as the raw csd overload; no lock is taken here,
        /// so raw calls are not serialised with the decoding css.
        /// </summary>
        public static EQErr css(string codes, string indicators, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.css(codes, indicators, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;


        }

        /// <summary>
        /// A separate lock for cses, so a cses call and a css call may run concurrently while two
        /// cses calls cannot.
        /// </summary>
        static readonly object lockCses = new object();
        /// <summary>
        /// cses decoding, identical in shape to css but calling ApiC.cses under lockCses and
        /// releasing only on success.
        /// </summary>
        public static BrileNia cses(string codes, string indicators, string options)
        {
            lock (lockCses)
            {
                BrileNia brileNia = new BrileNia();
                IntPtr pEqData = IntPtr.Zero;

                EQErr eQErr = EQErr.EQERR_SECUSS;

                try
                {
                    // The native call is made while lockCses is held, so a slow native response
                    // blocks every other cses caller until it returns.
                    eQErr = ApiC.cses(codes, indicators, options, out pEqData);
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        try
                        {
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    for (int k = 0; k < DateArray.Count; k++)
                                    {
                                        byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                        Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                        string strDate = Encoding.Default.GetString(DateBytes);

                                        // The third index k walks the date list even when it has a
                                        // single entry, so a one-date result still yields a
                                        // [codes, indicators, 1] array.
                                        object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                        brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                    }
                                }
                            }
                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                        catch (Exception ex)
                        {
                            brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                            brileNia.ExceptionInfo = ex.ToString();
                        }
                    }
                    else
                    {
                        // Sets ExceptionInfo before DataFlag; a reader on another thread sees no
                        // difference here since the BrileNia is not shared until returned.
                        brileNia.ExceptionInfo = eQErr;
                        brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                        brileNia.DataArray = null;
                    }
                }
                finally
                {
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        FenleViaAPI.releasedata(pEqData);
                    }
                }

                return brileNia;
            }
        }

        /// <summary>
        /// Raw cses: the caller owns the returned pointer and no lock is taken.
        /// </summary>
        public static EQErr cses(string codes, string indicators, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.cses(codes, indicators, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Decodes a trading-day list into one column. DataArray is [dates, 1, 1], so n dates fill
        /// DataArray[0..n-1, 0, 0]. Only the date list of the native result is read; codes,
        /// indicators and cell values are not looked at.
        /// </summary>
        public static BrileNia tradedates(string startDate, string endDate, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // Assigning eQErr before decoding is what lets the finally block decide whether to
                // release.
                eQErr = ApiC.tradedates(startDate, endDate, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);

                        // Example: 3 trading days give a 3×1×1 array with each day's text as an
                        // element's value.
                        brileNia.DataArray = new BrileNia.ElementData[DateArray.Count, 1, 1];
                        for (int i = 0; i < DateArray.Count; i++)
                        {
                            byte[] DateBytes = new byte[DateArray[i].Size - 1];
                            Marshal.Copy(DateArray[i].pChar, DateBytes, 0, (int)DateArray[i].Size - 1);
                            string strDate = Encoding.Default.GetString(DateBytes);

                            // The code slot gets a fixed Chinese label and indicator and date are
                            // empty; the day text is passed as the value and no value type is
                            // given.
                            brileNia.DataArray[i, 0, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, "交易日", "", "", strDate);

                        }

                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                // Same success-only release rule as css; an error code leaves the pointer alone.
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                        FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw tradedates: zeroed out pointer, caller-owned result, EQERR_BASE on a managed
        /// exception.
        /// </summary>
        public static EQErr tradedates(string startDate, string endDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.tradedates(startDate, endDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Sector query decoded in the csd shape [code, indicator, date]; pukeyCode and tradeDate
        /// are passed to the native call unchanged, and no lock is taken.
        /// </summary>
        public static BrileNia sector(string pukeyCode, string tradeDate, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // The labels in the result come from the native name lists, not from pukeyCode, so
                // a caller reads member codes from each element's code label.
                eQErr = ApiC.sector(pukeyCode, tradeDate, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        // Header and lists are read in code, indicator, date order, matching the
                        // array's index order.
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                        List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);

                        brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                        for (int i = 0; i < CodeArray.Count; i++)
                        {
                            byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                            Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                            string strCode = Encoding.Default.GetString(CodeBytes);

                            for (int j = 0; j < IndicatorArray.Count; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int k = 0; k < DateArray.Count; k++)
                                {
                                    byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                    Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                    string strDate = Encoding.Default.GetString(DateBytes);

                                    object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                    brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                }
                            }
                        }
                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    // Error path leaves DataArray null and puts the code in ExceptionInfo, as in
                    // every decoding method here.
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw sector: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr sector(string pukeyCode, string tradeDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.sector(pukeyCode, tradeDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Passes tradeDate and offDay to the native getdate and decodes the result into a [dates,
        /// 1, 1] column like tradedates, but with a value type per element.
        /// </summary>
        public static BrileNia getdate(string tradeDate, int offDay, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;

            try
            {
                // offDay is forwarded as a plain int; its sign and range are interpreted only by
                // the native side.
                eQErr = ApiC.getdate(tradeDate, offDay, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        // Only the date list is read; the code and indicator lists of the result
                        // are not needed for this layout.
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);

                        brileNia.DataArray = new BrileNia.ElementData[DateArray.Count, 1, 1];
                        for (int i = 0; i < DateArray.Count; i++)
                        {
                            byte[] DateBytes = new byte[DateArray[i].Size - 1];
                            Marshal.Copy(DateArray[i].pChar, DateBytes, 0, (int)DateArray[i].Size - 1);
                            string strDate = Encoding.Default.GetString(DateBytes);

                            // Reads the cell at code 0, indicator 0, date i, which lines up with
                            // the single-column layout.
                            object objValue = ConvertEqvalueToObject(eQDATA.Operator(0, 0, (uint)i), out Type vType);

                            // The element stores the date text as its value together with the type
                            // reported for cell (0, 0, i).
                            brileNia.DataArray[i, 0, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, "交易日", "", "", strDate, vType);

                        }

                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw getdate: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr getdate(string tradeDate, int offDay, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.getdate(tradeDate, offDay, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Raw subscription. It registers the caller's callback and user parameter with the native
        /// layer and returns the native int, or -1 on a managed exception, with nErrorID preset to
        /// EQERR_BASE for that case. The native side holds only a function pointer, so the caller's
        /// delegate must stay referenced while callbacks can arrive.
        /// </summary>
        public static int csq(string codes, string indicators, string options, IDataCallback callback, IntPtr pUserParam, out EQErr nErrorID)
        {
            nErrorID = EQErr.EQERR_BASE;
            try
            {
                return ApiC.csq(codes, indicators, options, callback, pUserParam, out nErrorID);
            }
            catch { }
            return -1;
        }





        /// <summary>
        /// Kept in a static field so the delegate given to native code stays reachable and is not
        /// garbage collected while callbacks arrive; it is created once, on first use.
        /// </summary>
        private static IDataCallback callbackCsq;
        /// <summary>
        /// Convenience subscription. Every pushed message is decoded by CallbackCsq and appended to
        /// ListBrileNiaCsq instead of going to a caller delegate. The out error is discarded, so
        /// only the returned int, or -1 on a managed exception, reports the outcome.
        /// </summary>
        public static int csq(string codes, string indicators, string options)
        {
            if (callbackCsq == null)
            {
                callbackCsq = new IDataCallback(FenleViaAPI.CallbackCsq);
            }
            // Recreates the list if a caller set the public field to null, so the callback has
            // somewhere to append.
            if (FenleViaAPI.ListBrileNiaCsq == null)
            {
                FenleViaAPI.ListBrileNiaCsq = new List<BrileNia>();
            }
            try
            {
                // IntPtr.Zero is passed as the user parameter, and CallbackCsq never reads
                // pUserParam.
                return ApiC.csq(codes, indicators, options, callbackCsq, IntPtr.Zero, out _);
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Public and shared: each successfully decoded csq message is appended here, and nothing
        /// in this class removes entries, so it grows for as long as messages arrive.
        /// </summary>
        public static List<BrileNia> ListBrileNiaCsq = new List<BrileNia>();
        /// <summary>
        /// Serialises CallbackCsq so concurrent messages cannot interleave their appends to
        /// ListBrileNiaCsq.
        /// </summary>
        static object objLockCsq = new object();
        /// <summary>
        /// Native callback for the convenience csq. It reads the EQMSG and logs its time, error and
        /// serial ID to the console. It then decodes the message's EQDATA into a [code, indicator,
        /// 1] BrileNia and appends that to ListBrileNiaCsq.
        /// </summary>
        private static void CallbackCsq(IntPtr pMsg, IntPtr pUserParam)
        {
            lock (objLockCsq)
            {
                BrileNia brileNia = new BrileNia();
                try
                {
                    // A zero message pointer is ignored silently; a message without a data block
                    // is logged but nothing is appended.
                    if (pMsg != IntPtr.Zero)
                    {
                        EQMSG eqMSG = (EQMSG)Marshal.PtrToStructure(pMsg, typeof(EQMSG));
                        // Writes the local time as HH:mm:ss together with eqMSG.Err and
                        // eqMSG.SerialID before any decoding, so even messages carrying no data
                        // leave a console line.
                        Console.WriteLine(string.Format("[{0}]接收回调数据: err={1},serialID={2}\r\n", DateTime.Now.ToString("HH:mm:ss"), eqMSG.Err, eqMSG.SerialID));
                        if (eqMSG.pEQData != IntPtr.Zero)
                        {
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(eqMSG.pEQData, typeof(EQDATA));
                            // Only codes and indicators are read; the third dimension is fixed at
                            // 1 and each element's date label is empty.
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, 1];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    // Defaults for a missing cell: a zero pointer keeps "" typed
                                    // as string without calling the converter.
                                    object objValue = "";
                                    Type vType = typeof(string);
                                    IntPtr eqValPtr = eQDATA.Operator((uint)i, (uint)j, 0);
                                    if (eqValPtr != IntPtr.Zero)
                                        objValue = ConvertEqvalueToObject(eqValPtr, out vType);

                                    brileNia.DataArray[i, j, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, "", objValue, vType);
                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;

                            // Checked again here because the public field may have been set to
                            // null after the subscription started.
                            if (FenleViaAPI.ListBrileNiaCsq == null)
                            {
                                FenleViaAPI.ListBrileNiaCsq = new List<BrileNia>();
                            }
                            // Only a message decoded to SUCCESS is appended, and the append
                            // happens while objLockCsq is still held.
                            FenleViaAPI.ListBrileNiaCsq.Add(brileNia);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A message that throws during decoding is marked EXCEPTION on a local object
                    // that is then discarded, so it never reaches the list and the exception does
                    // not propagate into the native caller.
                    brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                    brileNia.ExceptionInfo = ex.ToString();
                }
            }
        }

        /// <summary>
        /// Cancels a subscription by serialID; EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr csqcancel(int serialID)
        {
            try
            {
                return ApiC.csqcancel(serialID);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Decodes csc in the csd shape [code, indicator, date]. It takes a single code argument,
        /// but the code labels still come from the native code list.
        /// </summary>
        public static BrileNia csc(string code, string indicators, string startDate, string endDate, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // eQErr is assigned here so the finally block can skip the release after an error
                // code.
                eQErr = ApiC.csc(code, indicators, startDate, endDate, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                        List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                        // Even with one code the array keeps three dimensions, e.g. 1 code, 2
                        // indicators and 10 dates give a 1×2×10 array.
                        brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                        for (int i = 0; i < CodeArray.Count; i++)
                        {
                            byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                            Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                            string strCode = Encoding.Default.GetString(CodeBytes);

                            for (int j = 0; j < IndicatorArray.Count; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int k = 0; k < DateArray.Count; k++)
                                {
                                    byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                    Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                    string strDate = Encoding.Default.GetString(DateBytes);

                                    object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                    brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                }
                            }
                        }
                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw csc: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr csc(string code, string indicators, string startDate, string endDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.csc(code, indicators, startDate, endDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Raw cst subscription with a caller callback; same -1 and preset EQERR_BASE conventions
        /// as the raw csq.
        /// </summary>
        public static int cst(string code, string indicators, string startDate, string endDate, string options, IDataCallback callback, IntPtr pUserParam, out EQErr nErrorID)
        {
            nErrorID = EQErr.EQERR_BASE;
            try
            {
                return ApiC.cst(code, indicators, startDate, endDate, options, callback, pUserParam, out nErrorID);
            }
            catch { }
            return -1;
        }





        /// <summary>
        /// Static reference keeping the CallbackCst delegate reachable for native code for the life
        /// of the process.
        /// </summary>
        private static IDataCallback callbackCst;
        /// <summary>
        /// Convenience cst subscription feeding ListBrileNiaCst through CallbackCst; the codes
        /// argument is passed where the raw overload names a single code.
        /// </summary>
        public static int cst(string codes, string indicators, string startDate, string endDate, string options)
        {
            if (callbackCst == null)
            {
                callbackCst = new IDataCallback(FenleViaAPI.CallbackCst);
            }
            if (FenleViaAPI.ListBrileNiaCst == null)
            {
                FenleViaAPI.ListBrileNiaCst = new List<BrileNia>();
            }
            try
            {
                return ApiC.cst(codes, indicators, startDate, endDate, options, callbackCst, IntPtr.Zero, out _);
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Accumulates decoded cst messages; appends run under objLockCst and no code here removes
        /// entries.
        /// </summary>
        public static List<BrileNia> ListBrileNiaCst = new List<BrileNia>();
        static object objLockCst = new object();
        /// <summary>
        /// Like CallbackCsq but with no console line and with the full date dimension, so each
        /// message becomes a [code, indicator, date] BrileNia.
        /// </summary>
        private static void CallbackCst(IntPtr pMsg, IntPtr pUserParam)
        {
            lock (objLockCst)
            {
                BrileNia brileNia = new BrileNia();
                try
                {
                    if (pMsg != IntPtr.Zero)
                    {
                        EQMSG eqMSG = (EQMSG)Marshal.PtrToStructure(pMsg, typeof(EQMSG));
                        if (eqMSG.pEQData != IntPtr.Zero)
                        {
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(eqMSG.pEQData, typeof(EQDATA));
                            // Three lists are read, so a message with 1 code, 2 indicators and 4
                            // dates yields 8 cells.
                            List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    for (int k = 0; k < DateArray.Count; k++)
                                    {
                                        byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                        Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                        string strDate = Encoding.Default.GetString(DateBytes);

                                        // A missing cell defaults to "" typed as string, the same
                                        // as in CallbackCsq.
                                        object objValue = "";
                                        Type vType = typeof(string);
                                        IntPtr eqValPtr = eQDATA.Operator((uint)i, (uint)j, (uint)k);
                                        if (eqValPtr != IntPtr.Zero)
                                            objValue = ConvertEqvalueToObject(eqValPtr, out vType);
                                        brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);
                                    }
                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;

                            if (FenleViaAPI.ListBrileNiaCst == null)
                            {
                                FenleViaAPI.ListBrileNiaCst = new List<BrileNia>();
                            }
                            FenleViaAPI.ListBrileNiaCst.Add(brileNia);
                        }
                    }
                }
                catch (Exception ex)
                {
                    brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                    brileNia.ExceptionInfo = ex.ToString();
                }
            }
        }

        /// <summary>
        /// Decodes a table-shaped EQCtrData result. DataArray is [Column, Row, 1]: the first index
        /// is the indicator (column) and the second the row, so DataArray[j, i, 0] is row i of
        /// indicator j. Every element is labelled with the name argument.
        /// </summary>
        public static BrileNia ctr(string name, string indicators, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // The out pointer is read as EQCtrData below, not EQDATA, so the native ctr result
                // has a row and column layout rather than code, indicator and date lists.
                eQErr = ApiC.ctr(name, indicators, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQCtrData eQCtrData = (EQCtrData)Marshal.PtrToStructure(pEqData, typeof(EQCtrData));
                        // An empty table, with zero rows or zero columns, leaves DataArray unset
                        // and DataFlag at the new BrileNia's initial value, while the native block
                        // is still released in finally.
                        if (eQCtrData.Row != 0 && eQCtrData.Column != 0)
                        {
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQCtrData.IndicatorArray.pCharArray, eQCtrData.IndicatorArray.Size);

                            // Example: Column 3 and Row 5 give a 3×5×1 array, and DataArray[2, 4,
                            // 0] is the last row of the third indicator.
                            brileNia.DataArray = new BrileNia.ElementData[eQCtrData.Column, eQCtrData.Row, 1];
                            for (int j = 0; j < eQCtrData.Column; j++)
                            {
                                // Indicator j names column j; the loop bound is Column, so
                                // IndicatorArray must hold at least Column entries or the index
                                // throws into the catch.
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int i = 0; i < eQCtrData.Row; i++)
                                {
                                    // Operator takes (row, column), the reverse of the array's
                                    // index order.
                                    object objValue = ConvertEqvalueToObject(eQCtrData.Operator((uint)i, (uint)j), out Type vType);

                                    // Every element's code label is the name argument, and the
                                    // date label is always empty for table results.
                                    brileNia.DataArray[j, i, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, name, strIndicator, "", objValue, vType);

                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw ctr: the caller owns the EQCtrData pointer and releases it with releasedata.
        /// </summary>
        public static EQErr ctr(string name, string indicators, string options, out IntPtr pEqCtrData)
        {
            pEqCtrData = IntPtr.Zero;
            try
            {
                return ApiC.ctr(name, indicators, options, out pEqCtrData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Table-shaped decode identical to ctr, with the codes argument as every element's code
        /// label.
        /// </summary>
        public static BrileNia cfc(string codes, string indicators, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // A non-success code goes to the ERROR branch and the pointer is not released.
                eQErr = ApiC.cfc(codes, indicators, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        // Same EQCtrData layout as ctr, read from the cfc result.
                        EQCtrData eQCtrData = (EQCtrData)Marshal.PtrToStructure(pEqData, typeof(EQCtrData));
                        if (eQCtrData.Row != 0 && eQCtrData.Column != 0)
                        {
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQCtrData.IndicatorArray.pCharArray, eQCtrData.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[eQCtrData.Column, eQCtrData.Row, 1];
                            for (int j = 0; j < eQCtrData.Column; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int i = 0; i < eQCtrData.Row; i++)
                                {
                                    object objValue = ConvertEqvalueToObject(eQCtrData.Operator((uint)i, (uint)j), out Type vType);

                                    brileNia.DataArray[j, i, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, codes, strIndicator, "", objValue, vType);

                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw cfc: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr cfc(string codes, string indicators, string options, out IntPtr pEqCfcData)
        {
            pEqCfcData = IntPtr.Zero;
            try
            {
                return ApiC.cfc(codes, indicators, options, out pEqCfcData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Table-shaped decode like cfc for cec. It takes no indicator argument, so the indicator
        /// names come entirely from the native result.
        /// </summary>
        public static BrileNia cec(string codes, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // Only codes and options go to the native call.
                eQErr = ApiC.cec(codes, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQCtrData eQCtrData = (EQCtrData)Marshal.PtrToStructure(pEqData, typeof(EQCtrData));
                        if (eQCtrData.Row != 0 && eQCtrData.Column != 0)
                        {
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQCtrData.IndicatorArray.pCharArray, eQCtrData.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[eQCtrData.Column, eQCtrData.Row, 1];
                            for (int j = 0; j < eQCtrData.Column; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int i = 0; i < eQCtrData.Row; i++)
                                {
                                    object objValue = ConvertEqvalueToObject(eQCtrData.Operator((uint)i, (uint)j), out Type vType);

                                    brileNia.DataArray[j, i, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, codes, strIndicator, "", objValue, vType);

                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw cec: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr cec(string codes, string options, out IntPtr pEqCtrData)
        {
            pEqCtrData = IntPtr.Zero;
            try
            {
                return ApiC.cec(codes, options, out pEqCtrData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Snapshot decode in the csd shape [code, indicator, date]. Unlike chqsnapshot it takes no
        /// lock, so concurrent calls run in parallel.
        /// </summary>
        public static BrileNia csqsnapshot(string codes, string indicators, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // Release in the finally block depends on this assignment: success releases, an
                // error code does not.
                eQErr = ApiC.csqsnapshot(codes, indicators, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                        List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                        brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                        for (int i = 0; i < CodeArray.Count; i++)
                        {
                            byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                            Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                            string strCode = Encoding.Default.GetString(CodeBytes);

                            for (int j = 0; j < IndicatorArray.Count; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int k = 0; k < DateArray.Count; k++)
                                {
                                    byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                    Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                    string strDate = Encoding.Default.GetString(DateBytes);

                                    object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                    brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                }
                            }
                        }
                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw csqsnapshot: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr csqsnapshot(string codes, string indicators, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.csqsnapshot(codes, indicators, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// cps decode in the csd shape; conditions is forwarded to the native call unchanged.
        /// </summary>
        public static BrileNia cps(string codes, string indicators, string conditions, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                eQErr = ApiC.cps(codes, indicators, conditions, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                        List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                        List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                        List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                        brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                        for (int i = 0; i < CodeArray.Count; i++)
                        {
                            byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                            Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                            string strCode = Encoding.Default.GetString(CodeBytes);

                            for (int j = 0; j < IndicatorArray.Count; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int k = 0; k < DateArray.Count; k++)
                                {
                                    byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                    Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                    string strDate = Encoding.Default.GetString(DateBytes);

                                    object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                    brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                }
                            }
                        }
                        brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw cps: caller-owned pointer, EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr cps(string codes, string indicators, string conditions, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.cps(codes, indicators, conditions, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Raw wrapper with no decoding counterpart in this class. It zeroes pEqData, forwards to
        /// ApiC.edb and reports EQERR_BASE on a managed exception; a returned pointer is released
        /// by the caller through releasedata.
        /// </summary>
        public static EQErr edb(string edbIDs, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.edb(edbIDs, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Same contract as edb, with an extra indicators argument passed through.
        /// </summary>
        public static EQErr edbquery(string edbIDs, string indicators, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.edbquery(edbIDs, indicators, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Only options are passed; the out pointer follows the same ownership rule as edb.
        /// </summary>
        public static EQErr pquery(string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.pquery(options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// pOrderInfo and orderInfoSize go to the native layer as given. This wrapper neither
        /// allocates nor frees that buffer, so the caller keeps ownership of it.
        /// </summary>
        public static EQErr porder(IntPtr pOrderInfo, int orderInfoSize, string combinCode, string remark, string options)
        {
            try
            {
                return ApiC.porder(pOrderInfo, orderInfoSize, combinCode, remark, options);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// initialFound is a 64-bit value passed unchanged; there is no out data, only the status
        /// code.
        /// </summary>
        public static EQErr pcreate(string combinCode, string combinName, long initialFound, string remark, string options)
        {
            try
            {
                return ApiC.pcreate(combinCode, combinName, initialFound, remark, options);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Status-only call; EQERR_BASE if it throws in managed code.
        /// </summary>
        public static EQErr pdelete(string combinCode, string options)
        {
            try
            {
                return ApiC.pdelete(combinCode, options);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Returns a native pointer the caller releases with releasedata, like the other raw
        /// queries.
        /// </summary>
        public static EQErr preport(string combinCode, string indicator, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.preport(combinCode, indicator, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Raw-only wrapper with a single code and a date range; the result pointer belongs to the
        /// caller.
        /// </summary>
        public static EQErr cmc(string code, string indicators, string startDate, string endDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.cmc(code, indicators, startDate, endDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Same argument shape and pointer ownership as cmc, forwarded to ApiC.chmc.
        /// </summary>
        public static EQErr chmc(string code, string indicators, string startDate, string endDate, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.chmc(code, indicators, startDate, endDate, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// num is preset to 0 and passed by ref, so it stays 0 if the native call throws.
        /// </summary>
        public static EQErr tradedatesnum(string startDate, string endDate, string options, out int num)
        {
            num = 0;
            try
            {
                return ApiC.tradedatesnum(startDate, endDate, options, ref num);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// mode is forwarded as the CfnMode enum value; content and codes go through unchanged.
        /// </summary>
        public static EQErr cfn(string codes, string content, CfnMode mode, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.cfn(codes, content, mode, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Options-only query returning a caller-owned pointer.
        /// </summary>
        public static EQErr cfnquery(string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.cfnquery(options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Subscription with a caller callback, like the raw csq: -1 on a managed exception and
        /// nErrorID preset to EQERR_BASE.
        /// </summary>
        public static int cnq(string codes, string content, string options, IDataCallback callback, IntPtr pUserParam, out EQErr nErrorID)
        {
            nErrorID = EQErr.EQERR_BASE;
            try
            {
                return ApiC.cnq(codes, content, options, callback, pUserParam, out nErrorID);
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Cancels a cnq subscription by serialID; EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr cnqcancel(int serialID)
        {
            try
            {
                return ApiC.cnqcancel(serialID);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// cash is a double; transferdirect and date are strings whose format is left to the native
        /// layer.
        /// </summary>
        public static EQErr pctransfer(string combinCode, string transferdirect, string date, double cash, string remark, string options)
        {
            try
            {
                return ApiC.pctransfer(combinCode, transferdirect, date, cash, remark, options);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }


        /// <summary>
        /// Cancels a chq subscription by serialID; EQERR_BASE on a managed exception.
        /// </summary>
        public static EQErr chqcancel(int serialID)
        {
            try
            {
                return ApiC.chqcancel(serialID);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Lock used only by the decoding chqsnapshot.
        /// </summary>
        static readonly object lockChqsnapshot = new object();
        /// <summary>
        /// Same decode as css, guarded by lockChqsnapshot and releasing only on success.
        /// </summary>
        public static BrileNia chqsnapshot(string codes, string indicators, string options)
        {
            lock (lockChqsnapshot)
            {
                BrileNia brileNia = new BrileNia();
                IntPtr pEqData = IntPtr.Zero;

                EQErr eQErr = EQErr.EQERR_SECUSS;
                try
                {
                    // The native call runs while the lock is held, so chqsnapshot callers queue
                    // behind a slow response.
                    eQErr = ApiC.chqsnapshot(codes, indicators, options, out pEqData);
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        try
                        {
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(pEqData, typeof(EQDATA));
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            List<EQCHAR> DateArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.DateArray.pCharArray, eQDATA.DateArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, DateArray.Count];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    for (int k = 0; k < DateArray.Count; k++)
                                    {
                                        byte[] DateBytes = new byte[DateArray[k].Size - 1];
                                        Marshal.Copy(DateArray[k].pChar, DateBytes, 0, (int)DateArray[k].Size - 1);
                                        string strDate = Encoding.Default.GetString(DateBytes);

                                        object objValue = ConvertEqvalueToObject(eQDATA.Operator((uint)i, (uint)j, (uint)k), out Type vType);

                                        brileNia.DataArray[i, j, k] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, strDate, objValue, vType);

                                    }
                                }
                            }
                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                        catch (Exception ex)
                        {
                            brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                            brileNia.ExceptionInfo = ex.ToString();
                        }
                    }
                    else
                    {
                        brileNia.ExceptionInfo = eQErr;
                        brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                        brileNia.DataArray = null;
                    }
                }
                finally
                {
                    if (eQErr == EQErr.EQERR_SECUSS)
                    {
                        FenleViaAPI.releasedata(pEqData);
                    }
                }

                return brileNia;
            }
        }

        /// <summary>
        /// Raw chqsnapshot takes no lock and leaves the pointer to the caller.
        /// </summary>
        public static EQErr chqsnapshot(string codes, string indicators, string options, out IntPtr pEqData)
        {
            pEqData = IntPtr.Zero;
            try
            {
                return ApiC.chqsnapshot(codes, indicators, options, out pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }





        /// <summary>
        /// Static reference keeping the CallbackChq delegate reachable for native code.
        /// </summary>
        private static IDataCallback callbackChq;
        /// <summary>
        /// Convenience chq subscription: messages are decoded by CallbackChq into ListBrileNiaChq,
        /// and the out error is discarded, as in the convenience csq.
        /// </summary>
        public static int chq(string codes, string indicators, string options)
        {
            if (callbackChq == null)
            {
                callbackChq = new IDataCallback(FenleViaAPI.CallbackChq);
            }
            if (FenleViaAPI.ListBrileNiaChq == null)
            {
                FenleViaAPI.ListBrileNiaChq = new List<BrileNia>();
            }
            try
            {
                return ApiC.chq(codes, indicators, options, callbackChq, IntPtr.Zero, out _);
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Accumulates decoded chq messages; appends run under objLockChq and no code here removes
        /// entries.
        /// </summary>
        public static List<BrileNia> ListBrileNiaChq = new List<BrileNia>();
        static object objLockChq = new object();
        /// <summary>
        /// Same flow as CallbackCsq, including the console line, the [code, indicator, 1] layout
        /// and the rule that a message failing to decode is dropped. The only difference is that
        /// results go to ListBrileNiaChq.
        /// </summary>
        private static void CallbackChq(IntPtr pMsg, IntPtr pUserParam)
        {
            lock (objLockChq)
            {
                BrileNia brileNia = new BrileNia();
                try
                {
                    if (pMsg != IntPtr.Zero)
                    {
                        EQMSG eqMSG = (EQMSG)Marshal.PtrToStructure(pMsg, typeof(EQMSG));
                        Console.WriteLine(string.Format("[{0}]接收回调数据: err={1},serialID={2}\r\n", DateTime.Now.ToString("HH:mm:ss"), eqMSG.Err, eqMSG.SerialID));
                        if (eqMSG.pEQData != IntPtr.Zero)
                        {
                            EQDATA eQDATA = (EQDATA)Marshal.PtrToStructure(eqMSG.pEQData, typeof(EQDATA));
                            List<EQCHAR> CodeArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.CodeArray.pCharArray, eQDATA.CodeArray.Size);
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQDATA.IndicatorArray.pCharArray, eQDATA.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[CodeArray.Count, IndicatorArray.Count, 1];
                            for (int i = 0; i < CodeArray.Count; i++)
                            {
                                byte[] CodeBytes = new byte[CodeArray[i].Size - 1];
                                Marshal.Copy(CodeArray[i].pChar, CodeBytes, 0, (int)CodeArray[i].Size - 1);
                                string strCode = Encoding.Default.GetString(CodeBytes);

                                for (int j = 0; j < IndicatorArray.Count; j++)
                                {
                                    byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                    Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                    string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                    object objValue = "";
                                    Type vType = typeof(string);
                                    // The date index is fixed at 0 because only one value per code
                                    // and indicator is kept.
                                    IntPtr eqValPtr = eQDATA.Operator((uint)i, (uint)j, 0);
                                    if (eqValPtr != IntPtr.Zero)
                                        objValue = ConvertEqvalueToObject(eqValPtr, out vType);

                                    brileNia.DataArray[i, j, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, strCode, strIndicator, "", objValue, vType);

                                }
                            }
                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;

                            if (FenleViaAPI.ListBrileNiaChq == null)
                            {
                                FenleViaAPI.ListBrileNiaChq = new List<BrileNia>();
                            }
                            FenleViaAPI.ListBrileNiaChq.Add(brileNia);
                        }
                    }
                }
                catch (Exception ex)
                {
                    brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                    brileNia.ExceptionInfo = ex.ToString();
                }
            }
        }

        /// <summary>
        /// Raw chq subscription with a caller callback: -1 on a managed exception and nErrorID
        /// preset to EQERR_BASE.
        /// </summary>
        public static int chq(string codes, string indicators, string options, IDataCallback callback, IntPtr pUserParam, out EQErr nErrorID)
        {
            nErrorID = EQErr.EQERR_BASE;
            try
            {
                return ApiC.chq(codes, indicators, options, callback, pUserParam, out nErrorID);
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Table-shaped decode like ctr for ApiC.datastatistics; funcname labels every element's
        /// code slot.
        /// </summary>
        public static BrileNia BrileNiaStatistics(string funcname, string indicators, string options)
        {
            BrileNia brileNia = new BrileNia();
            IntPtr pEqData = IntPtr.Zero;

            EQErr eQErr = EQErr.EQERR_SECUSS;
            try
            {
                // The native function is datastatistics even though this method has a different
                // name.
                eQErr = ApiC.datastatistics(funcname, indicators, options, out pEqData);
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    try
                    {
                        EQCtrData eQCtrData = (EQCtrData)Marshal.PtrToStructure(pEqData, typeof(EQCtrData));
                        if (eQCtrData.Row != 0 && eQCtrData.Column != 0)
                        {
                            List<EQCHAR> IndicatorArray = FenleViaAPI.IntPtrToStruct<EQCHAR>(eQCtrData.IndicatorArray.pCharArray, eQCtrData.IndicatorArray.Size);

                            brileNia.DataArray = new BrileNia.ElementData[eQCtrData.Column, eQCtrData.Row, 1];
                            for (int j = 0; j < eQCtrData.Column; j++)
                            {
                                byte[] IndicatorBytes = new byte[IndicatorArray[j].Size - 1];
                                Marshal.Copy(IndicatorArray[j].pChar, IndicatorBytes, 0, (int)IndicatorArray[j].Size - 1);
                                string strIndicator = Encoding.Default.GetString(IndicatorBytes);

                                for (int i = 0; i < eQCtrData.Row; i++)
                                {
                                    object objValue = ConvertEqvalueToObject(eQCtrData.Operator((uint)i, (uint)j), out Type vType);

                                    brileNia.DataArray[j, i, 0] = new BrileNia.ElementData(BrileNia.ReturnFlag.SUCCESS, funcname, strIndicator, "", objValue, vType);

                                }
                            }

                            brileNia.DataFlag = BrileNia.ReturnFlag.SUCCESS;
                        }
                    }
                    catch (Exception ex)
                    {
                        brileNia.DataFlag = BrileNia.ReturnFlag.EXCEPTION;
                        brileNia.ExceptionInfo = ex.ToString();
                    }
                }
                else
                {
                    brileNia.ExceptionInfo = eQErr;
                    brileNia.DataFlag = BrileNia.ReturnFlag.ERROR;
                    brileNia.DataArray = null;
                }
            }
            finally
            {
                if (eQErr == EQErr.EQERR_SECUSS)
                {
                    FenleViaAPI.releasedata(pEqData);
                }
            }

            return brileNia;
        }

        /// <summary>
        /// Raw form of BrileNiaStatistics: caller-owned EQCtrData pointer, EQERR_BASE on a managed
        /// exception.
        /// </summary>
        public static EQErr BrileNiaStatistics(string funcname, string indicators, string options, out IntPtr pEqCtrData)
        {
            pEqCtrData = IntPtr.Zero;
            try
            {
                return ApiC.datastatistics(funcname, indicators, options, out pEqCtrData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Maps an error code to an English message when lang is EN_US and to a Chinese one for any
        /// other language value. Codes not listed fall to the default branch, and the text is
        /// chosen purely by the switch with no native call.
        /// </summary>
        public static string geterrstring(EQErr errcode, EQLangType lang = EQLangType.EN_US)
        {
            try
            {
                // Only EN_US selects English; every other EQLangType value, present or future,
                // gets the Chinese text.
                bool bEn = lang == EQLangType.EN_US;
                switch (errcode)
                {
                    case EQErr.EQERR_SECUSS: return bEn ? "success" : "成功";

                    case EQErr.EQERR_BASE: return bEn ? "general error" : "一般性错误";
                    case EQErr.EQERR_GET_TRADE_FAIL: return bEn ? "failed to get trading day" : "获取交易日失败";
                    case EQErr.EQERR_INIT_OBTAIN_CLASS_FAIL: return bEn ? "init obtain class failure" : "初始化主类失败";
                    case EQErr.EQERR_NEW_MEM_FAIL: return bEn ? "application memory failure" : "申请内存失败";
                    case EQErr.EQERR_PARSE_DATA_ERR: return bEn ? "parse the data error" : "解析数据错误";
                    case EQErr.EQERR_UNGZIP_DATA_FAIL: return bEn ? "gzip decompression failed" : "gzip解压失败";
                    case EQErr.EQERR_UNKNOWN_ERR: return bEn ? "an unknown error" : "未知错误";
                    case EQErr.EQERR_FUNCTION_INTERNAL_ERR: return bEn ? "function internal error" : "函数内部错误";
                    case EQErr.EQERR_OUTOF_BOUNDS: return bEn ? "out of array bounds" : "数组越界";
                    case EQErr.EQERR_NO_DATA: return bEn ? "no data" : "无数据";
                    case EQErr.EQERR_SYSTEM_ERROR: return bEn ? "system error" : "系统级别错误";
                    case EQErr.EQERR_SERVERLIST_ERROR: return bEn ? "server list error" : "服务器列表错误";
                    case EQErr.EQERR_OPERATION_FAILURE: return bEn ? "operation failure" : "操作失败";
                    case EQErr.EQERR_SERVICE_ERROR: return bEn ? "service error" : "服务出错";
                    case EQErr.EQERR_GETSERVERLIST_FAIL: return bEn ? "get server list failure" : "获取服务器列表失败";
                    case EQErr.EQERR_SERVICE_TIMEOUT: return bEn ? "service time out" : "服务超时";
                    case EQErr.EQERR_FREQUENCY_OVER: return bEn ? "request frequency over setpoin" : "请求频次过高";
                    case EQErr.EQERR_OVERSEAS_IP_RESTRICTED: return bEn ? "overseas ip is restricted" : "海外IP受限";
                    case EQErr.EQERR_POP_GROUP_NOT_SUPPORT: return bEn ? "pop group not support this operation" : "POP组合不支持此操作";

                    // From here the cases cover account, login, activation and service-access
                    // codes.
                    case EQErr.EQERR_BASE_ACCOUT: return bEn ? "account error" : "账户相关错误";
                    case EQErr.EQERR_NO_LOGIN: return bEn ? "user does not login" : "用户未登陆";
                    case EQErr.EQERR_USERNAMEORPASSWORD_ERR: return bEn ? "user name or password is incorrect" : "用户名或密码错误";
                    case EQErr.EQERR_NO_ACCESS: return bEn ? "user has no access for this API" : "用户无API权限";
                    case EQErr.EQERR_ACCESS_EXPIRE: return bEn ? "user access for this API expired" : "用户API权限过期";
                    case EQErr.EQERR_GETUSERINFO_FAIL: return bEn ? "failed to get user's info" : "获取用户信息失败";
                    case EQErr.EQERR_DLLVESION_EXPIRE: return bEn ? "DLL version expired" : "DLL版本号过期";
                    case EQErr.EQERR_NO_LV2_ACCESS: return bEn ? "user has no access for this API_LV2" : "用户无API_LV2权限";
                    case EQErr.EQERR_LV2_ACCESS_EXPIRE: return bEn ? "user access for this API_LV2 expired" : "用户API_LV2权限过期";
                    case EQErr.EQERR_LOGIN_COUNT_LIMIT: return bEn ? "login count up to limit" : "账号登陆数达到上限";
                    case EQErr.EQERR_LOGIN_FAIL: return bEn ? "login fail" : "用户登陆失败";
                    case EQErr.EQERR_LOGIN_DISCONNECT: return bEn ? "login disconnect" : "用户登陆掉线";
                    case EQErr.EQERR_ACCESS_INSUFFICIENCE: return bEn ? "insufficient user access" : "用户权限不足";
                    case EQErr.EQERR_IS_LOGIN: return bEn ? "user is login" : "用户正在登录";
                    case EQErr.EQERR_NEED_ACTIVATE: return bEn ? "need use LoginActivator.exe tool" : "需要登录激活";
                    case EQErr.EQERR_LOGIN_SERVICE_ERR: return bEn ? "the login service exceptions" : "登录服务异常";
                    case EQErr.EQERR_IS_MANUAL_ACTIVATE: return bEn ? "user is activating" : "正在人工激活";
                    case EQErr.EQERR_NOTNEED_MANUAL_ACTIVATE: return bEn ? "do not need manual activate" : "无需人工激活";
                    case EQErr.EQERR_MANUAL_ACTIVATE_FAIL: return bEn ? "manual activate fail" : "人工激活失败";
                    case EQErr.EQERR_DIFFRENT_DEVICE: return bEn ? "the activated device is inconsistent with the login device" : "激活设备与登录设备不一致";
                    case EQErr.EQERR_USERINFO_EXPIRED: return bEn ? "userInfo has expired,please reactivate" : "userInfo已失效需重新激活";
                    case EQErr.EQERR_QUOTE_LOGIN_FAIL: return bEn ? "quote service login validation fail" : "行情服务登录验证失败";
                    case EQErr.EQERR_QUOTE_FLOW_FAIL: return bEn ? "quote service flow validation fail" : "行情服务流量验证失败";
                    case EQErr.EQERR_INFOQUERY_LOGIN_FAIL: return bEn ? "info query service login validation fail" : "资讯查询服务登录验证失败";
                    case EQErr.EQERR_INFOSUB_LOGIN_FAIL: return bEn ? "info subscribe service login validation fail" : "资讯订阅服务登录验证失败";
                    case EQErr.EQERR_INFO_FLOW_FAIL: return bEn ? "info service flow validation fail" : "资讯服务流量验证失败";
                    case EQErr.EQERR_SMS_INVALIED: return bEn ? "invalid mobile original" : "无效的上行短信";
                    case EQErr.EQERR_CHQQUOTE_LOGIN_FAIL: return bEn ? "choice chq quote service login validation fail" : "专项服务登录验证失败";
                    case EQErr.EQERR_CHQQUOTE_ACCESS_FAIL: return bEn ? "choice chq quote access fail" : "专项服务权限验证失败";

                    // Network codes; EQERR_BASE_NET and EQERR_SOCKET_ERR share the same English
                    // text.
                    case EQErr.EQERR_BASE_NET: return bEn ? "network error" : "网络相关错误";
                    case EQErr.EQERR_SOCKET_ERR: return bEn ? "network error" : "网络错误";
                    case EQErr.EQERR_CONNECT_FAIL: return bEn ? "network connect failure" : "网络连接失败";
                    case EQErr.EQERR_CONNECT_TIMEOUT: return bEn ? "network connection timeout" : "网络连接超时";
                    case EQErr.EQERR_RECVCONNECTION_CLOSED: return bEn ? "network connection closed when recv" : "网络接收时连接断开";
                    case EQErr.EQERR_SENDSOCK_FAIL: return bEn ? "network send failure" : "网络发送失败";
                    case EQErr.EQERR_SENDSOCK_TIMEOUT: return bEn ? "network send timeout" : "网络发送超时";
                    case EQErr.EQERR_RECVSOCK_FAIL: return bEn ? "network receive error" : "网络接收错误";
                    case EQErr.EQERR_RECVSOCK_TIMEOUT: return bEn ? "network receive timeout" : "网络接收超时";
                    case EQErr.EQERR_QUOTE_RECONNECT_FAIL: return bEn ? "quote server reconnect continuous fail" : "行情服务器连续重连失败";
                    case EQErr.EQERR_HTTP_FAIL: return bEn ? "http failure" : "HTTP访问失败";
                    case EQErr.EQERR_WAIT_NET_RES_TIMEOUT: return bEn ? "wait network response timeout" : "等待网络响应超时";
                    case EQErr.EQERR_QUOTE_RECONNECT: return bEn ? "quote server reconnect" : "行情服务器重连";
                    case EQErr.EQERR_INFO_RECONNECT: return bEn ? "info server reconnect" : "资讯服务器重连";
                    case EQErr.EQERR_INFO_RECONNECT_FAIL: return bEn ? "info server reconnect continuous fail" : "资讯服务器连续重连失败";
                    case EQErr.EQERR_CHQQUOTE_RECONNECT_FAIL: return bEn ? "choice chq quote server reconnect continuous fail" : "专项服务器连续重连失败";
                    case EQErr.EQERR_CHQQUOTE_RECONNECT: return bEn ? "choice chq quote server reconnect" : "专项服务器重连";

                    // Parameter and request codes through the end of the switch.
                    case EQErr.EQERR_BASE_PARAM: return bEn ? "parameter error or request error" : "参数或请求相关错误";
                    case EQErr.EQERR_INPARAM_EMPTY: return bEn ? "in-parameter is null" : "传入参数为空";
                    case EQErr.EQERR_OUTPARAM_EMPTY: return bEn ? "out-parameter is null" : "传出参数为空";
                    case EQErr.EQERR_PARAM_ERR: return bEn ? "parameter error" : "参数错误";
                    case EQErr.EQERR_START_DATE_ERR: return bEn ? "start-date format is not correct" : "起始日期格式不正确";
                    case EQErr.EQERR_END_DATE_ERR: return bEn ? "end-date format is not correct" : "截止日期格式不正确";
                    case EQErr.EQERR_START_BIGTHAN_END: return bEn ? "start-date is greater than end-date" : "起始日期大于截至日期";
                    case EQErr.EQERR_DATE_ERR: return bEn ? "date format is not correct" : "日期格式不正确";
                    case EQErr.EQERR_CODE_INVALIED: return bEn ? "invalid stock code" : "无效的证券代码";
                    case EQErr.EQERR_CODE_REPEAT: return bEn ? "stock code repeat" : "证券代码重复";
                    case EQErr.EQERR_INDICATOR_INVALIED: return bEn ? "invalid indicator" : "无效的指标";
                    case EQErr.EQERR_USERNAME_EMPTY: return bEn ? "username is empty" : "用户名为空";
                    case EQErr.EQERR_PASSWORD_EMPTY: return bEn ? "password is empty" : "密码为空";
                    case EQErr.EQERR_TO_UPPER_LIMIT: return bEn ? "the number of subscription or stock reached upper limit" : "订阅数或股票总数达到上限";
                    case EQErr.EQERR_MIXED_INDICATOR: return bEn ? "non-support mixed indicator" : "不支持的混合指标";
                    case EQErr.EQERR_INDICATOR_TO_UPPER_LIMIT: return bEn ? "the number of indicator reached upper limit int a single subscription" : "单次订阅指标达到上限";
                    case EQErr.EQERR_BEYOND_DATE_SUPPORT: return bEn ? "beyond the date support" : "超出日期支持范围";
                    case EQErr.EQERR_BASE_LESS_THAN_END: return bEn ? "base-date less than end-date" : "复权基期小于截止日期";
                    case EQErr.EQERR_MIXED_CODES_MARKET: return bEn ? "non-support mixed codes market" : "不支持的混合证券品种";
                    case EQErr.EQERR_NO_SUPPORT_CODES_MARKET: return bEn ? "non-support codes market" : "不支持的证券代码品种";
                    case EQErr.EQERR_ORDER_TO_UPPER_LIMIT: return bEn ? "the number of order reached upper limit" : "交易条数超过上限";
                    case EQErr.EQERR_NO_SUPPORT_ORDERINFO: return bEn ? "non-support ordertype for the stock code" : "不支持的交易方式";
                    case EQErr.EQERR_INDICATOR_REPEAT: return bEn ? "indicator repeat" : "指标重复";
                    case EQErr.EQERR_INFOBKCODE_INVALIED: return bEn ? "info block code invalied" : "资讯板块代码错误";
                    case EQErr.EQERR_INFOSIZE_TOOLARGE: return bEn ? "info data size too large" : "资讯数据量过大";
                    case EQErr.EQERR_INFO_SEARCH_NODATA: return bEn ? "info service search no data" : "资讯查询不到数据";
                    case EQErr.EQERR_INFOBKCODE_REPEAT: return bEn ? "info block code repeat" : "资讯板块代码重复";


                    // Unlisted codes get a generic text without the numeric value.
                    default: return bEn ? "unknown error code" : "未知错误码";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // Reached only if the switch threw. This text is always Chinese and appends
            // errcode.ToString(), which gives the member name for a defined value or the number
            // for an undefined one.
            return "未知错误码：" + errcode.ToString();
        }

        /// <summary>
        /// Hands a native result pointer back to the native layer. Every decoding method here calls
        /// this from its finally block, while the subscription callbacks do not.
        /// </summary>
        public static EQErr releasedata(IntPtr pEqData)
        {
            try
            {
                return ApiC.releasedata(pEqData);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Sets the server list directory to "lib" before registering the callback, so the
        /// directory setting is in place when the native layer receives the callback.
        /// </summary>
        public static EQErr setcallback(IDataCallback callback)
        {
            try
            {
                setserverlistdir("lib");
                return ApiC.setcallback(callback);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Same as the one-argument overload, with the server list directory chosen by the caller.
        /// </summary>
        public static EQErr setcallback(IDataCallback callback, string libPath)
        {
            try
            {
                setserverlistdir(libPath);
                return ApiC.setcallback(callback);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }

        /// <summary>
        /// Failures are swallowed, so a bad path gives no signal here, and setcallback goes on to
        /// register the callback regardless.
        /// </summary>
        public static void setserverlistdir(string libPath)
        {
            try
            {
                ApiC.setserverlistdir(libPath);
            }
            catch { }
        }

        /// <summary>
        /// Forwards the proxy settings as given, including verify and the credentials; EQERR_BASE
        /// on a managed exception.
        /// </summary>
        public static EQErr setproxy(ProxyType type, string proxyIp, ushort proxyPort, bool verify, string proxyUser, string proxyPwd)
        {
            try
            {
                return ApiC.setproxy(type, proxyIp, proxyPort, verify, proxyUser, proxyPwd);
            }
            catch { }
            return EQErr.EQERR_BASE;
        }



        /// <summary>
        /// Reads count structs of type T laid back to back from ptr, stepping by Marshal.SizeOf(T).
        /// With a SizeOf of 16 and a count of 3, the items come from ptr, ptr+16 and ptr+32. A
        /// count of 0 gives an empty list, and any exception gives null.
        /// </summary>
        public static List<T> IntPtrToStruct<T>(IntPtr ptr, uint count)
        {
            try
            {
                List<T> list = new List<T>();
                // int i is compared with uint count by promoting both to long, so the comparison
                // holds across the full uint range.
                for (int i = 0; i < count; i++)
                {
                    T item = (T)Marshal.PtrToStructure(ptr, typeof(T));
                    list.Add(item);
                    // Pointer arithmetic goes through ToInt64 so 64-bit addresses do not overflow
                    // as they would through ToInt32.
                    ptr = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(T)));
                }
                return list;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Text form of a native EQVARIENT. string.Format uses the current culture, so a double may
        /// print with a comma decimal separator. Bools become "true" or "false", and strings decode
        /// as in ConvertEqvalueToObject. A zero pointer, Type_Null or any unlisted type gives "".
        /// </summary>
        public static string ConvertEqvalueToString(IntPtr pEqVarient)
        {
            string value = "";
            try
            {
                if (pEqVarient == IntPtr.Zero) return "";
                EQVARIENT eQVARIENT = (EQVARIENT)Marshal.PtrToStructure(pEqVarient, typeof(EQVARIENT));

                switch (eQVARIENT.Vartype)
                {
                    case EQVarType.Type_Null:

                        value = "";
                        break;
                    case EQVarType.Type_Char:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Char);
                        break;
                    case EQVarType.Type_Bool:

                        value = eQVARIENT.UnionValue.Val_Bool ? "true" : "false";
                        break;
                    case EQVarType.Type_Int:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Int);
                        break;
                    case EQVarType.Type_Uint:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Uint);
                        break;
                    case EQVarType.Type_Int64:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Int64);
                        break;
                    case EQVarType.Type_Uint64:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Uint64);
                        break;
                    case EQVarType.Type_Float:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Float);
                        break;
                    case EQVarType.Type_Double:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Double);
                        break;
                    case EQVarType.Type_Short:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Short);
                        break;
                    case EQVarType.Type_Ushort:

                        value = string.Format("{0}", eQVARIENT.UnionValue.Val_Ushort);
                        break;
                    case EQVarType.Type_AsciiString:

                        // Size > 0 means at least the terminator is present: Size 1 gives "", and
                        // Size 0 gives "--".
                        if (eQVARIENT.Eqchar.Size > 0)
                        {
                            int nValueSize = (int)eQVARIENT.Eqchar.Size - 1;
                            byte[] ValueBytes = new byte[nValueSize];
                            Marshal.Copy(eQVARIENT.Eqchar.pChar, ValueBytes, 0, nValueSize);
                            value = Encoding.Default.GetString(ValueBytes);
                        }
                        else
                        {
                            value = "--";
                        }
                        break;
                    case EQVarType.Type_UnicodeString:


                        if (eQVARIENT.Eqchar.Size > 0)
                        {
                            int nValueSize = (int)eQVARIENT.Eqchar.Size - 1;
                            byte[] ValueBytes = new byte[nValueSize];
                            Marshal.Copy(eQVARIENT.Eqchar.pChar, ValueBytes, 0, nValueSize);
                            // Encoding.Unicode is UTF-16 little-endian, so every character uses
                            // two of the copied bytes.
                            value = Encoding.Unicode.GetString(ValueBytes);
                        }
                        else
                        {
                            value = "--";
                        }
                        break;
                }
            }
            catch { }

            return value;
        }

        /// <summary>
        /// Converts a native variant to a boxed .NET value, with ValueType naming the CLR type that
        /// matches Vartype; Type_Double, for instance, gives a boxed double and typeof(double).
        /// Null pointers, Type_Null and unknown types give "" typed as string. Any exception
        /// returns whatever value and type were set before it.
        /// </summary>
        public static object ConvertEqvalueToObject(IntPtr pEqVarient, out Type ValueType)
        {
            // These defaults are what a zero pointer, Type_Null, an unknown type or an exception
            // before the switch returns.
            object value = "";
            ValueType = typeof(string);
            try
            {
                if (pEqVarient == IntPtr.Zero) return "";
                EQVARIENT eQVARIENT = (EQVARIENT)Marshal.PtrToStructure(pEqVarient, typeof(EQVARIENT));

                switch (eQVARIENT.Vartype)
                {
                    case EQVarType.Type_Null:
                        value = "";
                        break;
                    case EQVarType.Type_Char:
                        ValueType = typeof(char);
                        value = eQVARIENT.UnionValue.Val_Char;
                        break;
                    case EQVarType.Type_Bool:
                        ValueType = typeof(bool);
                        value = eQVARIENT.UnionValue.Val_Bool;
                        break;
                    case EQVarType.Type_Int:
                        ValueType = typeof(int);
                        value = eQVARIENT.UnionValue.Val_Int;
                        break;
                    case EQVarType.Type_Uint:
                        ValueType = typeof(uint);
                        value = eQVARIENT.UnionValue.Val_Uint;
                        break;
                    case EQVarType.Type_Int64:
                        ValueType = typeof(long);
                        value = eQVARIENT.UnionValue.Val_Int64;
                        break;
                    case EQVarType.Type_Uint64:
                        ValueType = typeof(ulong);
                        value = eQVARIENT.UnionValue.Val_Uint64;
                        break;
                    case EQVarType.Type_Float:
                        ValueType = typeof(float);
                        value = eQVARIENT.UnionValue.Val_Float;
                        break;
                    case EQVarType.Type_Double:
                        ValueType = typeof(double);
                        value = eQVARIENT.UnionValue.Val_Double;
                        break;
                    case EQVarType.Type_Short:
                        ValueType = typeof(short);
                        value = eQVARIENT.UnionValue.Val_Short;
                        break;
                    case EQVarType.Type_Ushort:
                        ValueType = typeof(ushort);
                        value = eQVARIENT.UnionValue.Val_Ushort;
                        break;
                    case EQVarType.Type_AsciiString:
                        // "--" marks a string cell with no bytes at all (Size 0), as opposed to ""
                        // for a null cell; ValueType stays string either way.
                        value = "--";
                        if (eQVARIENT.Eqchar.Size > 0)
                        {
                            // Drops the last byte as the terminator: Size 4 copies 3 bytes.
                            int nValueSize = (int)eQVARIENT.Eqchar.Size - 1;
                            byte[] ValueBytes = new byte[nValueSize];
                            Marshal.Copy(eQVARIENT.Eqchar.pChar, ValueBytes, 0, nValueSize);
                            value = Encoding.Default.GetString(ValueBytes);
                        }
                        break;
                    case EQVarType.Type_UnicodeString:
                        value = "--";
                        if (eQVARIENT.Eqchar.Size > 0)
                        {
                            // Same byte count rule as the ASCII case, but the bytes are decoded as
                            // UTF-16 instead of the default code page.
                            int nValueSize = (int)eQVARIENT.Eqchar.Size - 1;
                            byte[] ValueBytes = new byte[nValueSize];
                            Marshal.Copy(eQVARIENT.Eqchar.pChar, ValueBytes, 0, nValueSize);
                            value = Encoding.Unicode.GetString(ValueBytes);
                        }
                        break;
                    // Any Vartype outside the listed cases yields "" typed as string rather than
                    // an error.
                    default:
                        value = "";
                        break;
                }

            }
            catch { }
            return value;
        }
    }
}
