/*
 * Tests the query calls that answer at once, against the session's data. Most results come back as
 * a BrileNia, a three-axis grid of ElementData indexed by code, indicator and date. Others are raw
 * EQDATA or EQCtrData blocks, which are read with Marshal and must be handed back through
 * releasedata. AssertElement checks an element's three names, its value and its value type in one
 * tuple. Each constructor signs in afresh, because the error test ends with stop. The last tests
 * pin the EQErr each kind of bad input yields and how GetElementValue answers indexes it cannot
 * serve.
 */
using System;
using System.Runtime.InteropServices;
using BellaTec;
using Xunit;
using static BellaTec.OptionEnums;

namespace FenleViaApiCSharp.Tests
{
    public class QueryTests
    {
        public QueryTests()
        {
            Session.SignIn();
        }

        /// <summary>
        /// The literal's own type is compared with ValueType, so the literal must have the right
        /// type. 110410000 fits in an int. 2797500000 is above int.MaxValue, 2147483647, so it
        /// needs the L suffix to be a long.
        /// </summary>
        static void AssertElement(BrileNia result, int x, int y, int z, string code, string indicator, string date, object value)
        {
            BrileNia.ElementData element = result.GetElementValue(x, y, z);
            Assert.Equal((code, indicator, date, value, value.GetType()), (element.NameX, element.NameY, element.NameZ, element.ElementValue, element.ValueType));
        }

        [Fact]
        public void CsdGivesCodesByIndicatorsByTradingDays()
        {
            // From a Saturday: the trading days are 8 to 12 January; 000001.SZ has no record on the 9th.
            BrileNia result = FenleViaAPI.csd("600000.SH, 000001.sz", "CLOSE,volume", "20240106", "2024-01-12", "");

            Assert.Equal(BrileNia.ReturnFlag.SUCCESS, result.DataFlag);
            // The result is two codes by two indicators by five trading days. The blank after the
            // comma in the codes is dropped.
            Assert.Equal(new[] { 2, 2, 5 }, new[] { result.DataArray.GetLength(0), result.DataArray.GetLength(1), result.DataArray.GetLength(2) });
            AssertElement(result, 0, 0, 0, "600000.SH", "CLOSE", "2024-01-08", 7.06);
            // Names keep the case they were given in, as 000001.sz and volume show. z counts
            // trading days, so 1 is the second of them.
            AssertElement(result, 1, 0, 1, "000001.sz", "CLOSE", "2024-01-09", 9.27);
            AssertElement(result, 1, 1, 4, "000001.sz", "volume", "2024-01-12", 110410000);
            // csc yields the same element as csd but with its names in the upper case they were
            // requested in, so the texts are compared only after lower-casing.
            Assert.Equal(result.GetElementValue(1, 1, 4).ToString(), FenleViaAPI.csc("600000.SH,000001.SZ", "CLOSE,VOLUME", "2024-01-08", "2024-01-12", "").GetElementValue(1, 1, 4).ToString().ToLower());
            // cmc hands back a raw EQDATA pointer instead of a BrileNia. Its DateArray holds the
            // same five days, and the block must be released, as chmc's must.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.cmc("600000.SH", "CLOSE", "2024-01-08", "2024-01-12", "", out IntPtr p));
            Assert.Equal(5u, Marshal.PtrToStructure<Structs.EQDATA>(p).DateArray.Size);
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.chmc("600000.SH", "CLOSE", "2024-01-08", "2024-01-12", "", out p));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));
        }

        [Fact]
        public void CssAndItsLookAlikesGiveOneDate()
        {
            BrileNia result = FenleViaAPI.css("600519.SH,BK0475", "NAME,VOLUME", "TradeDate=2024-01-09");
            AssertElement(result, 0, 0, 0, "600519.SH", "NAME", "2024-01-09", "贵州茅台");
            // x is the code and y the indicator, so (1, 1, 0) is the sector's VOLUME, a value too
            // large for an int.
            AssertElement(result, 1, 1, 0, "BK0475", "VOLUME", "2024-01-09", 2797500000L);

            // Without TradeDate, css falls back to a default day: the one on which csd above shows
            // a close of 7.19.
            AssertElement(FenleViaAPI.css("600000.SH", "CLOSE", ""), 0, 0, 0, "600000.SH", "CLOSE", "2024-01-12", 7.19);
            // The option key is matched regardless of case, and the date may be written without
            // dashes.
            AssertElement(FenleViaAPI.csqsnapshot("600000.SH", "CLOSE", "tradedate=20240110"), 0, 0, 0, "600000.SH", "CLOSE", "2024-01-10", 7.16);
            AssertElement(FenleViaAPI.chqsnapshot("600000.SH", "CLOSE", "TradeDate=2024-01-10"), 0, 0, 0, "600000.SH", "CLOSE", "2024-01-10", 7.16);
            AssertElement(FenleViaAPI.cses("BK0475", "NAME", ""), 0, 0, 0, "BK0475", "NAME", "2024-01-12", "银行");

            // edbquery returns a raw block; the value is read as text through
            // ConvertEqvalueToString.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.edbquery("EMM00087117", "VALUE", "TradeDate=2024-01-10", out IntPtr p));
            Structs.EQDATA data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            Assert.Equal("-0.5", FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 0, 0)));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));
        }

        [Fact]
        public void EdbGivesEveryIndicatorAndDateOfTheSeries()
        {
            // An empty indicator list gives both indicators of the series, on each date it holds.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.edb("EMM00087117", "", out IntPtr p));
            Structs.EQDATA data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            Assert.Equal(new[] { "NAME", "VALUE" }, Session.Strings(data.IndicatorArray));
            Assert.Equal(new[] { "2024-01-02", "2024-01-12" }, Session.Strings(data.DateArray));
            // Operator takes (code, indicator, date): (0, 0, 1) is NAME on the second date and (0,
            // 1, 1) is VALUE on that date.
            Assert.Equal("CPI同比", FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 0, 1)));
            Assert.Equal("-0.3", FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 1, 1)));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));
            // Releasing the same pointer twice is refused, so each block must be released exactly
            // once.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.releasedata(p));
        }

        [Fact]
        public void SectorListsItsMembersWithTheirNames()
        {
            BrileNia result = FenleViaAPI.sector("BK0475", "2024-01-05", "");
            // The sector's members form the x axis, each with its NAME.
            Assert.Equal(2, result.DataArray.GetLength(0));
            AssertElement(result, 0, 0, 0, "600000.SH", "NAME", "2024-01-05", "浦发银行");
            AssertElement(result, 1, 0, 0, "000001.SZ", "NAME", "2024-01-05", "平安银行");
            // An unknown sector yields no data and sets ExceptionInfo instead.
            Assert.Equal(EQErr.EQERR_NO_DATA, FenleViaAPI.sector("BK0001", "2024-01-05", "").ExceptionInfo);
        }

        [Fact]
        public void CpsKeepsThePoolsCodesThatMeetTheConditions()
        {
            // The pool expands the sector into its members and adds 600519.SH. In the condition,
            // [n] is the n-th indicator counted from 1, so [1] is CLOSE and [2] is VOLUME.
            // 600000.SH fails at a close of 7.19, which leaves 000001.SZ at 9.33.
            BrileNia result = FenleViaAPI.cps("BK0475,600519.SH", "CLOSE,VOLUME", "[1] > 8 and [2] >= 100000000", "TradeDate=2024-01-12");
            Assert.Equal(1, result.DataArray.GetLength(0));
            AssertElement(result, 0, 0, 0, "000001.SZ", "CLOSE", "2024-01-12", 9.33);
            // With no condition all three codes of the pool are kept: the two members plus
            // 600519.SH.
            Assert.Equal(3, FenleViaAPI.cps("BK0475,600519.SH", "CLOSE", "", "").DataArray.GetLength(0));
            // [2] names an indicator beyond the single one given, and >> is not an operator; both
            // are parameter errors.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.cps("600519.SH", "CLOSE", "[2] > 8", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.cps("600519.SH", "CLOSE", "[1] >> 8", "").ExceptionInfo);
        }

        [Fact]
        public void TradingDayCallsCountMondayToFriday()
        {
            // Both ends are included and the weekend in between is skipped, so a Friday through
            // the following Tuesday gives three dates.
            BrileNia days = FenleViaAPI.tradedates("2024-01-05", "2024-01-09", "");
            Assert.Equal(new object[] { "2024-01-05", "2024-01-08", "2024-01-09" }, new[] { days.DataArray[0, 0, 0].ElementValue, days.DataArray[1, 0, 0].ElementValue, days.DataArray[2, 0, 0].ElementValue });
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.tradedatesnum("2024-01-05", "2024-01-09", "", out int num));
            Assert.Equal(3, num);

            // Offset 0 from a Saturday steps back to the Friday before it. An offset of 1 moves to
            // the next trading day and -2 moves two trading days back; the start date may also be
            // written without dashes.
            Assert.Equal("2024-01-05", FenleViaAPI.getdate("2024-01-06", 0, "").DataArray[0, 0, 0].ElementValue);
            Assert.Equal("2024-01-08", FenleViaAPI.getdate("2024-01-05", 1, "").DataArray[0, 0, 0].ElementValue);
            Assert.Equal("2024-01-04", FenleViaAPI.getdate("20240108", -2, "").DataArray[0, 0, 0].ElementValue);
        }

        [Fact]
        public void TablesGiveIndicatorsAsColumns()
        {
            // ctr and BrileNiaStatistics: a row for each date that holds a record of the name.
            foreach (BrileNia table in new[] { FenleViaAPI.ctr("EMM00087117", "VALUE", ""), FenleViaAPI.BrileNiaStatistics("EMM00087117", "VALUE", "") })
            {
                // Each table has one row for the series and two columns; column 1 is VALUE, and
                // tables leave the date name empty.
                Assert.Equal(new[] { 1, 2 }, new[] { table.DataArray.GetLength(0), table.DataArray.GetLength(1) });
                AssertElement(table, 0, 1, 0, "EMM00087117", "VALUE", "", -0.3);
            }

            BrileNia cfc = FenleViaAPI.cfc("600000.SH,000001.SZ", "NAME,CLOSE", "TradeDate=2024-01-09");
            // cfc puts the whole codes string into every row's NameX. Row 1 is the second code, so
            // its CLOSE is 9.27.
            AssertElement(cfc, 1, 1, 0, "600000.SH,000001.SZ", "CLOSE", "", 9.27);
            AssertElement(cfc, 0, 0, 0, "600000.SH,000001.SZ", "NAME", "", "浦发银行");

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.cec("EMM00087117", "", out IntPtr p));
            // cec returns an EQCtrData, which Operator reads by row and column only.
            Structs.EQCtrData cec = Marshal.PtrToStructure<Structs.EQCtrData>(p);
            Assert.Equal(new[] { "NAME", "VALUE" }, Session.Strings(cec.IndicatorArray));
            Assert.Equal("-0.3", FenleViaAPI.ConvertEqvalueToString(cec.Operator(0, 1)));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));
        }

        [Fact]
        public void QueriesAnswerTheErrorRules()
        {
            // A codes string holding only a blank counts as empty.
            Assert.Equal(EQErr.EQERR_INPARAM_EMPTY, FenleViaAPI.css(" ", "CLOSE", "").ExceptionInfo);
            // One unknown code fails the whole call, even with a valid code beside it.
            Assert.Equal(EQErr.EQERR_CODE_INVALIED, FenleViaAPI.css("600000.SH,999999.SH", "CLOSE", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_INDICATOR_INVALIED, FenleViaAPI.css("600000.SH", "CLOSE,PE", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_DATE_ERR, FenleViaAPI.css("600000.SH", "CLOSE", "TradeDate=2024-02-30").ExceptionInfo);
            // An impossible month and a non-date are each blamed on their own end of the range. A
            // range that holds only a weekend has no trading day and therefore no data.
            Assert.Equal(EQErr.EQERR_START_DATE_ERR, FenleViaAPI.csd("600000.SH", "CLOSE", "2024-13-01", "2024-01-12", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_END_DATE_ERR, FenleViaAPI.csd("600000.SH", "CLOSE", "2024-01-01", "soon", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_START_BIGTHAN_END, FenleViaAPI.csd("600000.SH", "CLOSE", "2024-01-12", "2024-01-08", "").ExceptionInfo);
            Assert.Equal(EQErr.EQERR_NO_DATA, FenleViaAPI.csd("600000.SH", "CLOSE", "2024-01-06", "2024-01-07", "").ExceptionInfo);

            FenleViaAPI.stop();
            // After stop the same query answers EQERR_NO_LOGIN, which is why each test signs in
            // again.
            Assert.Equal(EQErr.EQERR_NO_LOGIN, FenleViaAPI.css("600000.SH", "CLOSE", "").ExceptionInfo);
        }

        [Fact]
        public void GetElementValueReportsWhatItCannotGive()
        {
            BrileNia result = FenleViaAPI.css("600000.SH", "CLOSE", "");
            // A css for one code, one indicator and one date has only index 0 on each axis. Index
            // 1 on any axis gives an element whose value is a message naming that axis and whose
            // RtnFlag is ERROR; no exception is thrown.
            Assert.Equal("X维数据超限", result.GetElementValue(1, 0, 0).ElementValue);
            Assert.Equal("Y维数据超限", result.GetElementValue(0, 1, 0).ElementValue);
            Assert.Equal("Z维数据超限", result.GetElementValue(0, 0, 1).ElementValue);
            Assert.Equal(BrileNia.ReturnFlag.ERROR, result.GetElementValue(0, 0, 1).RtnFlag);

            BrileNia failed = FenleViaAPI.css("999999.SH", "CLOSE", "");
            Assert.Equal(BrileNia.ReturnFlag.ERROR, failed.DataFlag);
            // When the whole call failed, DataFlag is ERROR, and reading any element gives RtnFlag
            // NULL with a fixed message as its value.
            Assert.Equal((BrileNia.ReturnFlag.NULL, "数据源错误"), (failed.GetElementValue(0, 0, 0).RtnFlag, failed.GetElementValue(0, 0, 0).ElementValue));
        }
    }
}
