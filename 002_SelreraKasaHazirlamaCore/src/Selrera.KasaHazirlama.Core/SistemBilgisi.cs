/*
 * Takes a one-time snapshot of the machine for display and decisions. Oku reads the version,
 * edition and release from the CurrentVersion registry key. It uses WMI for the processor name and
 * memory size, DriveInfo for the system drive size, and checks Program Files folders for
 * SelreraPOS. Each source degrades on its own: an unreadable value becomes an empty string or 0
 * rather than an exception, except where DriveInfo throws something other than IOException.
 */
using System.Management;
using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core;

/// <summary>Windows ana sürümü</summary>
public enum WindowsAnaSurum { Windows10, Windows11, Desteklenmiyor }

public sealed record SistemBilgisi(
    string BilgisayarAdi,
    WindowsAnaSurum AnaSurum,
    string Baski,           // "Home", "Pro", "Enterprise", "Education"…
    string SurumAdi,        // "22H2", "24H2"
    int YapiNo,
    string Islemci,
    long BellekBayt,
    long SistemDiskiBayt,
    bool SelreraPosKurulu)
{
    /// <summary>
    /// Replace collapses the double space left when Baski or SurumAdi is empty. For example, an
    /// empty Baski with "22H2" gives "Windows 10 22H2 (yapı 19045)".
    /// </summary>
    public string WindowsMetni => AnaSurum switch
    {
        WindowsAnaSurum.Windows10 => $"Windows 10 {Baski} {SurumAdi} (yapı {YapiNo})".Replace("  ", " "),
        WindowsAnaSurum.Windows11 => $"Windows 11 {Baski} {SurumAdi} (yapı {YapiNo})".Replace("  ", " "),
        _ => $"Desteklenmeyen Windows (yapı {YapiNo})"
    };

    /// <summary>
    /// Matches case-insensitively anywhere in the name, so "Home" and any text containing it both
    /// count.
    /// </summary>
    public bool HomeBaskisi => Baski.Contains("Home", StringComparison.OrdinalIgnoreCase);

    /// <summary>Yapı numarasından ana sürüm. 10: 10240+; 11: 22000+</summary>
    public static WindowsAnaSurum AnaSurumBul(int yapiNo) =>
        yapiNo >= 22000 ? WindowsAnaSurum.Windows11 :
        yapiNo >= 10240 ? WindowsAnaSurum.Windows10 :
        WindowsAnaSurum.Desteklenmiyor;

    /// <summary>EditionID her zaman düz baskı adı değil: "Core" (10 Home), "CoreSingleLanguage",
    /// "IoTEnterprise"… — okunur baskı adına çevrilir.</summary>
    public static string BaskiAdi(string? editionId) => editionId switch
    {
        "Core" or "CoreSingleLanguage" or "CoreCountrySpecific" => "Home",
        "Professional"            => "Pro",
        "ProfessionalWorkstation" => "Pro for Workstations",
        "Enterprise"              => "Enterprise",
        "EnterpriseS"             => "Enterprise LTSC",
        "IoTEnterprise"           => "IoT Enterprise",
        "IoTEnterpriseS"          => "IoT Enterprise LTSC",
        "Education"               => "Education",
        "" or null                => "",
        var diger                 => diger
    };

    /// <summary>
    /// The CurrentVersion key is read without a view argument, so it is the registry view of the
    /// running process. The cv?. chains let every field fall back when the key cannot be opened.
    /// </summary>
    public static SistemBilgisi Oku()
    {
        using var cv = Registry.LocalMachine
            .OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");

        // CurrentBuildNumber is stored as a string. If it is absent or not numeric, the build from
        // Environment.OSVersion is used. A value of 22631 maps to Windows11, 19045 to Windows10,
        // and 9600 to Desteklenmiyor.
        var yapi = int.TryParse(cv?.GetValue("CurrentBuildNumber") as string, out var y)
            ? y : Environment.OSVersion.Version.Build;

        return new SistemBilgisi(
            BilgisayarAdi: Environment.MachineName,
            AnaSurum: AnaSurumBul(yapi),
            Baski: BaskiAdi(cv?.GetValue("EditionID") as string),
            SurumAdi: (cv?.GetValue("DisplayVersion") as string)
                      ?? (cv?.GetValue("ReleaseId") as string) ?? "",
            YapiNo: yapi,
            Islemci: WmiIlk("SELECT Name FROM Win32_Processor", "Name")?.Trim() ?? "",
            BellekBayt: long.TryParse(WmiIlk("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem",
                "TotalPhysicalMemory"), out var b) ? b : 0,
            SistemDiskiBayt: SistemDiskiBoyutu(),
            SelreraPosKurulu: SelreraPosKuruluMu());
    }

    /// <summary>
    /// Returns the property from the first result only, or null when the query has no rows or
    /// raises one of the two caught exceptions.
    /// </summary>
    private static string? WmiIlk(string sorgu, string alan)
    {
        try
        {
            using var ara = new ManagementObjectSearcher(sorgu);
            foreach (ManagementBaseObject o in ara.Get())
                using (o)
                    return o[alan]?.ToString();
        }
        catch (ManagementException) { }
        catch (UnauthorizedAccessException) { }
        return null;
    }

    private static long SistemDiskiBoyutu()
    {
        // Path.GetPathRoot turns "C:\Windows\system32" into "C:\". The literal is only a fallback
        // if no root comes back.
        var kok = Path.GetPathRoot(Environment.SystemDirectory) ?? @"C:\";
        try { return new DriveInfo(kok).TotalSize; }
        catch (IOException) { return 0; }
    }

    private static bool SelreraPosKuruluMu()
    {
        var pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        // Either install folder counts, the one nested under SELRERA or the one directly under
        // Program Files.
        return Directory.Exists(Path.Combine(pf, "SELRERA", "SelreraPOS")) ||
               Directory.Exists(Path.Combine(pf, "SelreraPOS"));
    }
}
