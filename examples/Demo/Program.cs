using System;
using BellaTec;
using static BellaTec.OptionEnums;

// Signs in with the options given, runs csd for the codes, indicators and dates given, prints each ElementData, signs out.
if (args.Length != 5)
{
    Console.WriteLine("usage: Demo \"username=...,password=...\" codes indicators startDate endDate");
    return 2;
}

EQErr err = FenleViaAPI.start(args[0], line => Console.WriteLine(line));
if (err != EQErr.EQERR_SECUSS)
{
    Console.WriteLine(FenleViaAPI.geterrstring(err));
    return 1;
}

BrileNia result = FenleViaAPI.csd(args[1], args[2], args[3], args[4], "");
if (result.DataFlag == BrileNia.ReturnFlag.ERROR)
    Console.WriteLine(FenleViaAPI.geterrstring((EQErr)result.ExceptionInfo));
else
    foreach (BrileNia.ElementData element in result.DataArray)
        Console.WriteLine(element);

FenleViaAPI.stop();
return result.DataFlag == BrileNia.ReturnFlag.SUCCESS ? 0 : 1;
