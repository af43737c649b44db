/*
 * Clears the WMI MSPower_DeviceEnable flag on USB devices so they are not powered down to save
 * energy, and restores it on undo. Aygitlar filters the WMI results to USB and FTDIBUS instance
 * names. Uygula records each such device's prior flag by instance name as JSON, and GeriAl
 * re-enables only devices that were recorded as on and are still present.
 */
using System.Management;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Aygıt Yöneticisi'ndeki "Güç tasarrufu için bu aygıtı kapat" işaretini USB aygıtlarında kaldırır;
/// yazıcı, terazi, çevirici ve barkod okuyucu uykuya düşmez. Ağ kartına ellenmez.
/// </summary>
public sealed class UsbGucYonetimiMaddesi() : MaddeTabani(
    "guc.usb-aygit", Bolum.Guc, "USB aygıtlarında güç tasarrufu kapalı",
    "Aygıt Yöneticisi'ndeki \"Güç tasarrufu için bu aygıtı kapat\" seçeneği. "
    + "Yalnız şu an takılı aygıtlara uygulanır: yazıcı, terazi, çevirici, barkod okuyucu takılıyken "
    + "çalıştırın; yeni aygıt takınca yeniden çalıştırın.",
    Oneri.Onerilen)
{
    private static bool UsbMi(string ad) =>
        ad.StartsWith(@"USB\", StringComparison.OrdinalIgnoreCase)
        || ad.StartsWith(@"FTDIBUS\", StringComparison.OrdinalIgnoreCase); // dönüştürücünün kendi yolu

    /// <summary>
    /// Objects that do not match are disposed here; the returned ones belong to the caller.
    /// </summary>
    private static List<ManagementObject> Aygitlar()
    {
        using var s = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM MSPower_DeviceEnable");
        using var hepsi = s.Get();
        var usb = new List<ManagementObject>();
        foreach (ManagementObject o in hepsi)
            if (UsbMi(o["InstanceName"]?.ToString() ?? "")) usb.Add(o);
            else o.Dispose();
        return usb;
    }

    /// <summary>
    /// The item applies only when at least one matching device exists; a ManagementException from
    /// the query counts as not applicable.
    /// </summary>
    public override bool Gecerli(SistemBilgisi s)
    {
        try { return Aygitlar().Count > 0; }
        catch (ManagementException) { return false; }
    }

    public override MaddeDurumu Oku()
    {
        var hepsi = Aygitlar();
        // Only a boolean true counts as on. For example, 3 devices with 1 on gives "3 aygıtın 1
        // tanesinde açık" and Uygun false.
        var acik = hepsi.Count(o => o["Enable"] is true);
        return new MaddeDurumu(acik == 0, $"{hepsi.Count} aygıtın {acik} tanesinde açık", "Hepsinde kapalı");
    }

    public override string Uygula()
    {
        var eski = new Dictionary<string, bool>();
        foreach (var o in Aygitlar())
        {
            var ad = o["InstanceName"]?.ToString() ?? "";
            eski[ad] = o["Enable"] is true;
            if (o["Enable"] is not true) continue;

            o["Enable"] = false;
            // Put writes the changed flag back through WMI; until then the change exists only in
            // the local object. A repeated instance name keeps its last recorded state.
            o.Put();
        }
        return System.Text.Json.JsonSerializer.Serialize(eski);
    }

    public override void GeriAl(string eskiDeger)
    {
        var eski = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, bool>>(eskiDeger)
            ?? new Dictionary<string, bool>();
        foreach (var o in Aygitlar())
        {
            if (!(eski.TryGetValue(o["InstanceName"]?.ToString() ?? "", out var acik) && acik)) continue;

            o["Enable"] = true;
            o.Put();
        }
    }
}
