/*
 * Tests the portfolio calls end to end on a signed-in session. A portfolio is created with
 * starting cash, orders are posted in batches and cash is moved in or out. Cash is then read back
 * through pquery, holdings through preport, and the portfolio is deleted. Order packs ORDERINFO
 * structs into one unmanaged block for porder. Report copies cash and holdings out of both result
 * blocks before giving each back with releasedata. The second test checks that refused calls leave
 * cash and holdings unchanged.
 */
using System;
using System.Runtime.InteropServices;
using BellaTec;
using Xunit;
using static BellaTec.OptionEnums;

namespace FenleViaApiCSharp.Tests
{
    public class PortfolioTests
    {
        public PortfolioTests()
        {
            Session.SignIn();
        }

        /// <summary>
        /// Lays the orders end to end in one AllocHGlobal block, the n-th at offset n * size, and
        /// passes the block's start and the count to porder. The finally block frees it whether
        /// porder returns or throws. fDeleteOld is false because the fresh memory holds no earlier
        /// structure.
        /// </summary>
        static EQErr Order(string combinCode, params Structs.ORDERINFO[] orders)
        {
            int size = Marshal.SizeOf<Structs.ORDERINFO>();
            IntPtr p = Marshal.AllocHGlobal(size * orders.Length);
            try
            {
                for (int n = 0; n < orders.Length; n++) Marshal.StructureToPtr(orders[n], p + n * size, false);
                return FenleViaAPI.porder(p, orders.Length, combinCode, "", "");
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        /// <summary>
        /// Every deal carries the same fixed integer date, so the tests vary only code, type,
        /// volume, price and cost.
        /// </summary>
        static Structs.ORDERINFO Deal(string code, OperateType type, double volume, float price, float cost)
        {
            return new Structs.ORDERINFO { Code = code, Optype = type, Volume = volume, Price = price, Cost = cost, Date = 20240112 };
        }

        // The portfolio's cash in pquery, and preport's held securities with their VOLUME.
        static (string cash, string held) Report(string combinCode)
        {
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pquery("", out IntPtr p));
            Structs.EQDATA data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            // The portfolio's position in pquery's code list picks the row. Column 1 is CASH,
            // since pquery lists NAME and then CASH.
            int at = Array.IndexOf(Session.Strings(data.CodeArray), combinCode);
            string cash = FenleViaAPI.ConvertEqvalueToString(data.Operator((ulong)at, 1, 0));
            FenleViaAPI.releasedata(p);

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.preport(combinCode, "VOLUME", "", out p));
            data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            string[] codes = Session.Strings(data.CodeArray);
            // Each code becomes code=volume, for example 600000.SH=100, and the pairs are joined
            // with commas.
            for (uint n = 0; n < codes.Length; n++) codes[n] += "=" + FenleViaAPI.ConvertEqvalueToString(data.Operator(n, 0, 0));
            FenleViaAPI.releasedata(p);
            return (cash, string.Join(",", codes));
        }

        [Fact]
        public void PortfolioReportsWhatItsOrdersAndTransfersImply()
        {
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pcreate("P001", "Demo", 1000000, "", ""));
            Assert.Equal(EQErr.EQERR_SECUSS, Order("P001",
                Deal("600000.SH", OperateType.BUY, 1000, 7.25f, 5),
                Deal("600519.sh", OperateType.PURCHASE, 100, 1700, 10),
                Deal("600000.SH", OperateType.SELL, 400, 7.5f, 3)));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pctransfer("P001", "IN", "2024-01-12", 1000, "", ""));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pctransfer("P001", "OUT", "20240112", 26732, "", ""));

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pquery("", out IntPtr p));
            Structs.EQDATA data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            Assert.Equal(new[] { "P001" }, Session.Strings(data.CodeArray));
            Assert.Equal(new[] { "NAME", "CASH" }, Session.Strings(data.IndicatorArray));
            // Cash traced: 1000000 - (1000 * 7.25 + 5) - (100 * 1700 + 10) + (400 * 7.5 - 3) =
            // 825732. Adding the 1000 transferred in and taking away the 26732 transferred out
            // gives 800000. Transfer dates are accepted with or without dashes.
            Assert.Equal(("Demo", "800000"), (FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 0, 0)), FenleViaAPI.ConvertEqvalueToString(data.Operator(0, 1, 0))));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.preport("P001", "VOLUME,CLOSE", "", out p));
            data = Marshal.PtrToStructure<Structs.EQDATA>(p);
            // The second deal was given in lower case and comes back upper case.
            Assert.Equal(new[] { "600000.SH", "600519.SH" }, Session.Strings(data.CodeArray));
            object[] values = new object[4];
            // n / 2 picks the code and n % 2 the indicator, so n = 0..3 reads the first code's
            // volume and close, then the second code's. Assert.Equal on object[] also compares
            // types, so volumes must come back as int and prices as double.
            for (uint n = 0; n < 4; n++) values[n] = FenleViaAPI.ConvertEqvalueToObject(data.Operator(n / 2, n % 2, 0), out Type type);
            Assert.Equal(new object[] { 600, 7.19, 100, 1711.66 }, values);
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.releasedata(p));

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pdelete("P001", ""));
            // Once deleted, the portfolio is gone, so a second delete is refused.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.pdelete("P001", ""));
        }

        [Fact]
        public void PortfolioCallsRefuseWhatTheyCannotDo()
        {
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pcreate("P002", "Rules", 1000, "", ""));
            // The code check ignores case, so p002 clashes with the existing P002.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.pcreate("p002", "Again", 1000, "", ""));
            Assert.Equal(EQErr.EQERR_SECUSS, Order("P002", Deal("600000.SH", OperateType.BUY, 100, 7.25f, 0)));

            // A sell of more than is held, an unknown security or an order type it does not support: nothing changes.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, Order("P002", Deal("600000.SH", OperateType.BUY, 10, 7.25f, 0), Deal("600000.SH", OperateType.SELL, 200, 7.5f, 0)));
            Assert.Equal(EQErr.EQERR_CODE_INVALIED, Order("P002", Deal("999999.SH", OperateType.BUY, 10, 1, 0)));
            Assert.Equal(EQErr.EQERR_NO_SUPPORT_ORDERINFO, Order("P002", Deal("600000.SH", OperateType.DEFAULT, 10, 1, 0)));
            // Transferring 1000 out exceeds the 275 in cash; an unknown direction is refused as
            // well.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.pctransfer("P002", "OUT", "2024-01-12", 1000, "", ""));
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.pctransfer("P002", "SIDEWAYS", "2024-01-12", 1, "", ""));
            Assert.Equal(EQErr.EQERR_DATE_ERR, FenleViaAPI.pctransfer("P002", "IN", "2024-02-30", 1, "", ""));
            // Buying 100 at 7.25 with no cost leaves 1000 - 725 = 275. The refused two-deal batch
            // did not apply its buy of 10 either, so the volume stays 100 and a batch takes effect
            // whole or not at all.
            Assert.Equal(("275", "600000.SH=100"), Report("P002"));

            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.pdelete("P002", ""));
            FenleViaAPI.stop();
            // After stop, portfolio calls answer EQERR_NO_LOGIN. The next test's constructor signs
            // in again.
            Assert.Equal(EQErr.EQERR_NO_LOGIN, FenleViaAPI.pquery("", out IntPtr p));
        }
    }
}
