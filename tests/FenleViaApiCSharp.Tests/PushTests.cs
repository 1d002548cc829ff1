/*
 * Tests the push calls. The short overloads of csq, cst and chq fill the library's
 * ListBrileNiaCsq, ListBrileNiaCst and ListBrileNiaChq lists. cnq given a null callback delivers
 * to the one registered with setcallback. cfn and cfnquery return EQDATA blocks. Pushes arrive
 * asynchronously, so the tests poll with WaitFor, and they prove a subscription has stopped by
 * waiting and finding the count unchanged. The static received list and callback are shared by
 * every test in the class; the callback and Count lock the list, since the callback may run on
 * another thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using BellaTec;
using Xunit;
using static BellaTec.OptionEnums;

namespace FenleViaApiCSharp.Tests
{
    public class PushTests
    {
        static readonly List<Structs.EQMSG> received = new List<Structs.EQMSG>();
        /// <summary>
        /// Each message is copied out of pMsg into a managed EQMSG at once, so the list keeps no
        /// pointer into native memory.
        /// </summary>
        static readonly Structs.IDataCallback callback = (pMsg, pUserParam) => { lock (received) received.Add(Marshal.PtrToStructure<Structs.EQMSG>(pMsg)); };

        public PushTests()
        {
            Session.SignIn();
        }

        static int Count<T>(List<T> list)
        {
            lock (list) return list.Count;
        }

        // Waits, three seconds at most, for the list to hold at least count items.
        static bool WaitFor<T>(List<T> list, int count)
        {
            // Polls every 20 ms and gives up after 3000 ms, so a missing push fails the assert
            // instead of hanging the test.
            for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 3000; Thread.Sleep(20))
                if (Count(list) >= count) return true;
            return false;
        }

        [Fact]
        public void CsqPushesUntilCancelled()
        {
            FenleViaAPI.ListBrileNiaCsq.Clear();
            int serial = FenleViaAPI.csq("600000.SH,000001.SZ", "CLOSE,VOLUME", "");
            // A serial above zero means the subscription was accepted; it is the handle csqcancel
            // takes.
            Assert.True(serial > 0);
            Assert.True(WaitFor(FenleViaAPI.ListBrileNiaCsq, 2));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.csqcancel(serial));

            BrileNia first = FenleViaAPI.ListBrileNiaCsq[0];
            // DataArray is indexed [code, indicator, z], so [1, 0, 0] is the second code's first
            // indicator and [0, 1, 0] the first code's second.
            Assert.Equal(("000001.SZ", "CLOSE", 9.33), (first.DataArray[1, 0, 0].NameX, first.DataArray[1, 0, 0].NameY, first.DataArray[1, 0, 0].ElementValue));
            Assert.Equal(37100000, first.DataArray[0, 1, 0].ElementValue);
            int pushed = Count(FenleViaAPI.ListBrileNiaCsq);
            Thread.Sleep(1300);
            // After the cancel and a 1300 ms wait the list has not grown, which shows the pushes
            // stopped. Cancelling the same serial again is refused.
            Assert.Equal(pushed, Count(FenleViaAPI.ListBrileNiaCsq));
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.csqcancel(serial));
        }

        [Fact]
        public void CstAndChqFillTheirLists()
        {
            FenleViaAPI.ListBrileNiaCst.Clear();
            FenleViaAPI.ListBrileNiaChq.Clear();
            Assert.True(FenleViaAPI.cst("600000.SH", "CLOSE", "2024-01-08", "2024-01-12", "") > 0);
            int serial = FenleViaAPI.chq("BK0475", "CLOSE", "");
            Assert.True(WaitFor(FenleViaAPI.ListBrileNiaCst, 1) && WaitFor(FenleViaAPI.ListBrileNiaChq, 1));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.chqcancel(serial));

            BrileNia.ElementData[,,] days = FenleViaAPI.ListBrileNiaCst[0].DataArray;
            // cst over five trading days puts one day on each z index, so index 4 is the last day
            // of the range.
            Assert.Equal(5, days.GetLength(2));
            Assert.Equal(("2024-01-12", 7.19), (days[0, 0, 4].NameZ, days[0, 0, 4].ElementValue));
            Assert.Equal(1069.5, FenleViaAPI.ListBrileNiaChq[0].DataArray[0, 0, 0].ElementValue);
        }

        [Fact]
        public void CnqWithoutACallbackPushesToSetcallbacksUntilStop()
        {
            lock (received) received.Clear();
            FenleViaAPI.setcallback(callback);
            // With a null callback, cnq's pushes go to the callback registered with setcallback.
            // err carries the outcome and the return value is the serial.
            int serial = FenleViaAPI.cnq("600000.SH", "NAME", "", null, IntPtr.Zero, out EQErr err);
            Assert.Equal(EQErr.EQERR_SECUSS, err);
            Assert.True(WaitFor(received, 1));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.stop());

            Structs.EQMSG msg = received[0];
            // The first message is a partial response whose RequestID and SerialID both equal the
            // serial cnq returned.
            Assert.Equal((EQMsgType.Type_PartialResponse, EQErr.EQERR_SECUSS, serial, serial), (msg.MsgType, msg.Err, msg.RequestID, msg.SerialID));
            int pushed = Count(received);
            Thread.Sleep(1300);
            Assert.Equal(pushed, Count(received));
            // stop ended this subscription as well, so cnqcancel no longer knows its serial.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.cnqcancel(serial));
        }

        [Fact]
        public void PushCallsCheckTheirInputFirst()
        {
            FenleViaAPI.setcallback(null);
            // With no callback argument and none registered through setcallback, csq returns
            // serial 0 and reports the problem through err.
            Assert.Equal(0, FenleViaAPI.csq("600000.SH", "CLOSE", "", null, IntPtr.Zero, out EQErr err));
            Assert.Equal(EQErr.EQERR_INPARAM_EMPTY, err);
            // Dates in the wrong order are refused with serial 0 even when a callback is given.
            Assert.Equal(0, FenleViaAPI.cst("600000.SH", "CLOSE", "2024-01-12", "2024-01-08", "", callback, IntPtr.Zero, out err));
            Assert.Equal(EQErr.EQERR_START_BIGTHAN_END, err);

            FenleViaAPI.stop();
            Assert.Equal(0, FenleViaAPI.chq("BK0475", "CLOSE", "", callback, IntPtr.Zero, out err));
            Assert.Equal(EQErr.EQERR_NO_LOGIN, err);
        }

        [Fact]
        public void CfnGivesTheDatesThatHoldRecords()
        {
            // StartToEnd lists only the dates in the range that hold records, here two of them.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.cfn("EMM00087117", "VALUE", CfnMode.StartToEnd, "StartDate=2024-01-01,EndDate=2024-01-31", out IntPtr p));
            Assert.Equal(new[] { "2024-01-02", "2024-01-12" }, Session.Strings(Marshal.PtrToStructure<Structs.EQDATA>(p).DateArray));
            FenleViaAPI.releasedata(p);
            // EndCount counts back Count record dates, ending at EndDate. Operator(0, 0, 1) reads
            // the second and later of the two.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.cfn("600000.SH", "CLOSE", CfnMode.EndCount, "EndDate=2024-01-09,Count=2", out p));
            Structs.EQDATA data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            Assert.Equal(new[] { "2024-01-08", "2024-01-09" }, Session.Strings(data.DateArray));
            Assert.Equal("7.1", FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 0, 1)));
            FenleViaAPI.releasedata(p);

            // StartToEnd without a StartDate fails on the start date. EndCount ending before the
            // first record finds nothing.
            Assert.Equal(EQErr.EQERR_START_DATE_ERR, FenleViaAPI.cfn("600000.SH", "CLOSE", CfnMode.StartToEnd, "EndDate=2024-01-09", out p));
            Assert.Equal(EQErr.EQERR_NO_DATA, FenleViaAPI.cfn("600000.SH", "CLOSE", CfnMode.EndCount, "EndDate=2023-12-29,Count=2", out p));

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.cfnquery("", out p));
            data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            // cfnquery with no options lists the codes and indicators it knows, and no dates.
            Assert.Equal(new[] { "BK0475", "600000.SH", "000001.SZ", "600519.SH", "EMM00087117" }, Session.Strings(data.CodeArray));
            Assert.Equal(new[] { "NAME", "SECTOR", "CLOSE", "VOLUME", "VALUE" }, Session.Strings(data.IndicatorArray));
            Assert.Equal(0u, data.DateArray.Size);
            FenleViaAPI.releasedata(p);
        }
    }
}
