using System.Linq;
using System.Runtime.InteropServices;
using BellaTec;
using Xunit;

// The stand-in holds one signed-in session per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenleViaApiCSharp.Tests
{
    static class Session
    {
        public static void SignIn()
        {
            FenleViaAPI.stop();
            Assert.Equal(OptionEnums.EQErr.EQERR_SECUSS, FenleViaAPI.start("username=demo,password=demo", null));
        }

        // The strings of an EQCHARARRAY that the stand-in handed out.
        public static string[] Strings(Structs.EQCHARARRAY array)
        {
            return FenleViaAPI.IntPtrToStruct<Structs.EQCHAR>(array.pCharArray, array.Size).Select(c => Marshal.PtrToStringUTF8(c.pChar)).ToArray();
        }
    }
}
