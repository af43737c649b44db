/*
 * Takes a snapshot of machine load and stores it. Al reads memory and the running-service count
 * over WMI, the process count, the last boot duration from the event log, and uptime, then builds
 * the record. Kaydet appends that record as one semicolon-separated row to the CSV in VeriKlasoru.
 * Read and write errors are swallowed, so a missing value becomes zero or null and measuring never
 * stops the caller.
 */
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.Management;
using System.Text;
using System.Xml.Linq;

namespace Selrera.KasaHazirlama.Core;

/// <summary>
/// Ölçüm: "önce ölçer, sonra dokunur". Bellek, çalışan servis ve işlem sayısı, son açılış süresi.
/// </summary>
public sealed record Olcum(DateTime Zaman, string Not,
    double KullanilanBellekGb, double ToplamBellekGb, int CalisanServis, int CalisanIslem,
    double? SonAcilisSn, TimeSpan AcikKalma)
{
    /// <summary>
    /// When no boot duration is known, it shows "bilinmiyor" instead of seconds.
    /// </summary>
    public string Ozet =>
        $"Kullanılan bellek {KullanilanBellekGb:0.0} / {ToplamBellekGb:0.0} GB · " +
        $"{CalisanServis} servis · {CalisanIslem} işlem · " +
        $"son açılış {(SonAcilisSn is { } s ? $"{s:0} sn" : "bilinmiyor")}";

    /// <summary>Şu anki fotoğraf. Birkaç WMI çağrısı — birkaç saniye sürebilir.</summary>
    public static Olcum Al(string not)
    {
        double kullanilan = 0, toplam = 0;
        int servis = 0;
        // If WMI throws partway through, values already read are kept; for example, memory may be
        // filled while the service count stays 0.
        try
        {
            using var os = new ManagementObjectSearcher(
                "SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem");
            using var isletim = os.Get();
            foreach (ManagementBaseObject m in isletim)
                using (m)
                {
                    // Both WMI values are in KB, and dividing twice by 1024 gives GB, so 16777216
                    // KB becomes 16.0 GB. Used memory is total minus free.
                    var toplamKb = Convert.ToDouble(m["TotalVisibleMemorySize"]);   // KB
                    var bosKb = Convert.ToDouble(m["FreePhysicalMemory"]);
                    toplam = toplamKb / 1024 / 1024;
                    kullanilan = (toplamKb - bosKb) / 1024 / 1024;
                }
            using var svc = new ManagementObjectSearcher("SELECT Name FROM Win32_Service WHERE State = 'Running'");
            using var hizmetler = svc.Get();
            // Only the count matters here, and each object is disposed as soon as it is counted.
            foreach (ManagementBaseObject m in hizmetler)
                using (m) servis++;
        }
        catch (ManagementException) { /* WMI alınamadıysa sıfır kalsın; ölçüm engeli yok */ }

        // TickCount64 is milliseconds since system start, so AcikKalma is the uptime.
        return new Olcum(
            DateTime.Now, not, kullanilan, toplam, servis,
            System.Diagnostics.Process.GetProcesses().Length,
            SonAcilis(), TimeSpan.FromMilliseconds(Environment.TickCount64));
    }

    /// <summary>Son açılışın süresi (Event ID 100).</summary>
    private static double? SonAcilis()
    {
        try
        {
            // ReverseDirection makes the first ReadEvent return the newest event with ID 100.
            using var reader = new EventLogReader(
                new EventLogQuery("Microsoft-Windows-Diagnostics-Performance/Operational",
                                  PathType.LogName, "*[System[(EventID=100)]]") { ReverseDirection = true });
            using var olay = reader.ReadEvent();
            if (olay == null) return null;
            // BootTime (ms) olayın verisinde; alan adına göre bulunuyor.
            return double.TryParse(XDocument.Parse(olay.ToXml()).Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "Data" && (string?)e.Attribute("Name") == "BootTime")?.Value,
                CultureInfo.InvariantCulture, out var ms) ? ms / 1000.0 : null;
        }
        catch (Exception e) when (e is EventLogException or UnauthorizedAccessException or System.Xml.XmlException)
        {
            return null;   // olay okunamadıysa bilinmiyor
        }
    }

    /// <summary><c>olcumler.csv</c>: ölçümler satır satır birikir.</summary>
    public void Kaydet()
    {
        try
        {
            Directory.CreateDirectory(VeriKlasoru.Yol);
            // The header row is written only when the file is being created.
            var yeni = !File.Exists(VeriKlasoru.Olcumler);
            var inv = CultureInfo.InvariantCulture;
            var satir = new StringBuilder();
            if (yeni) satir.AppendLine("zaman;not;kullanilan_bellek_gb;toplam_bellek_gb;calisan_servis;" +
                                       "calisan_islem;son_acilis_sn;acik_kalma_dk");
            // Semicolons in Not become commas so the column count stays fixed. The invariant
            // culture keeps the decimal point independent of the current culture. A missing boot
            // duration leaves an empty field.
            satir.AppendLine(string.Join(";", Zaman.ToString("yyyy-MM-dd HH:mm:ss", inv), Not.Replace(";", ","),
                KullanilanBellekGb.ToString("0.00", inv), ToplamBellekGb.ToString("0.00", inv),
                CalisanServis, CalisanIslem, SonAcilisSn?.ToString("0.0", inv) ?? "",
                AcikKalma.TotalMinutes.ToString("0", inv)));
            File.AppendAllText(VeriKlasoru.Olcumler, satir.ToString(), Encoding.UTF8);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { /* ölçüm yazılamadıysa önemli değil */ }
    }
}
