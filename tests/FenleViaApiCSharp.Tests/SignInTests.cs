/*
 * Tests signing in and the settings around it: start and stop, activation when no password is
 * given, the server list folder, proxies and error texts. Each test that signs in calls stop
 * first, so no earlier session is left over. The server list test signs in again at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BellaTec;
using Xunit;
using static BellaTec.OptionEnums;

namespace FenleViaApiCSharp.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StartSignsInOnceAndStopSignsOut()
        {
            FenleViaAPI.stop();
            var lines = new List<string>();

            // The logger passed to start receives a line for each attempt, whether it succeeds or
            // fails.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.start("username=demo,password=secret", lines.Add));
            Assert.Equal(new[] { "start: signed in as demo" }, lines);
            // A second start while signed in is refused, unless ForceLogin=1 replaces the session.
            Assert.Equal(EQErr.EQERR_IS_LOGIN, FenleViaAPI.start("username=demo,password=secret", null));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.start("username=other,password=secret,ForceLogin=1", null));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.stop());
            // stop without a session answers EQERR_NO_LOGIN.
            Assert.Equal(EQErr.EQERR_NO_LOGIN, FenleViaAPI.stop());

            // An option is told by its key: a password that holds the word username is still the password.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.start("username=alice,password=myusername", lines.Add));
            Assert.Equal("start: signed in as alice", lines[^1]);
            FenleViaAPI.stop();
        }

        [Fact]
        public void StartWithoutPasswordNeedsActivationFirst()
        {
            FenleViaAPI.stop();
            var lines = new List<string>();
            // Without a password, start asks for activation. manualactivate with a null info
            // pointer is refused.
            Assert.Equal(EQErr.EQERR_NEED_ACTIVATE, FenleViaAPI.start("username=demo", lines.Add));
            Assert.Equal(EQErr.EQERR_INPARAM_EMPTY, FenleViaAPI.manualactivate(IntPtr.Zero, "", null));

            IntPtr info = Marshal.AllocHGlobal(Marshal.SizeOf<Structs.EQLOGININFO>());
            try
            {
                Marshal.StructureToPtr(new Structs.EQLOGININFO { UserName = "demo", Password = "" }, info, false);
                Assert.Equal(EQErr.EQERR_PASSWORD_EMPTY, FenleViaAPI.manualactivate(info, "", null));
                // fDeleteOld true frees the strings the previous StructureToPtr placed in the
                // block before the new ones are written.
                Marshal.StructureToPtr(new Structs.EQLOGININFO { UserName = "demo", Password = "secret" }, info, true);
                Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.manualactivate(info, "", null));
            }
            finally
            {
                Marshal.FreeHGlobal(info);
            }

            // After activation, an empty option string signs in with the activated account. The
            // logger shows the earlier refused attempt and then this one.
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.start("", lines.Add));
            Assert.Equal(new[] { "start: error 10001014", "start: signed in as demo" }, lines);
            FenleViaAPI.stop();
        }

        [Fact]
        public void StartFailsWhereTheServerListFolderHasNoDataFile()
        {
            FenleViaAPI.stop();
            // A new, empty temporary folder has no server list data file, so start cannot get a
            // server list. The finally block restores the folder before the session is signed in
            // again.
            FenleViaAPI.setserverlistdir(Directory.CreateTempSubdirectory().FullName);
            try
            {
                Assert.Equal(EQErr.EQERR_GETSERVERLIST_FAIL, FenleViaAPI.start("username=demo,password=demo", null));
            }
            finally
            {
                FenleViaAPI.setserverlistdir("lib");
            }
            Session.SignIn();
        }

        [Fact]
        public void SetproxyNeedsAnAddressForAProxy()
        {
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.setproxy(ProxyType.NONE, "", 0, false, "", ""));
            // A proxy type other than NONE needs a host. Once a host is given, a user and password
            // for authentication are accepted.
            Assert.Equal(EQErr.EQERR_PARAM_ERR, FenleViaAPI.setproxy(ProxyType.HTTP, "", 8080, false, "", ""));
            Assert.Equal(EQErr.EQERR_SECUSS, FenleViaAPI.setproxy(ProxyType.HTTP, "localhost", 8080, true, "user", "pwd"));
        }

        [Fact]
        public void GeterrstringSpeaksEnglishAndChinese()
        {
            Assert.Equal("user does not login", FenleViaAPI.geterrstring(EQErr.EQERR_NO_LOGIN));
            Assert.Equal("用户未登陆", FenleViaAPI.geterrstring(EQErr.EQERR_NO_LOGIN, EQLangType.ZH_CN));
            // A code with no text gets a fallback message, and English is the default language.
            Assert.Equal("unknown error code", FenleViaAPI.geterrstring((EQErr)42));
        }
    }
}
