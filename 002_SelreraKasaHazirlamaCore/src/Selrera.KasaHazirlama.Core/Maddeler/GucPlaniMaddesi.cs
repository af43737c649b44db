/*
 * Switches the active power plan to GucApi.YuksekPerformans and switches back on undo. Planlar
 * turns powercfg /list output into a GUID-to-name map, which Oku uses for display and Uygula uses
 * to check whether the plan exists. Uygula returns the previous plan GUID as text for GeriAl.
 */
using System.Text.RegularExpressions;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Hazır "Yüksek performans" planı her bilgisayarda bulunmayabilir, gerekirse açılır.
/// </summary>
public sealed class GucPlaniMaddesi(ISistem sistem) : MaddeTabani(
    "guc.plan", Bolum.Guc, "Güç planı: Yüksek performans",
    "İşlemci tasarruf için yavaşlamaz; kasa her an tam hızda tepki verir.",
    Oneri.Onerilen)
{
    private static string Powercfg => SistemYardimcilari.Sistem32("powercfg.exe");

    private Dictionary<Guid, string> Planlar()
    {
        var planlar = new Dictionary<Guid, string>();
        // Each match is a GUID followed by its name in parentheses. Lines without that shape are
        // skipped, and a repeated GUID keeps the last name.
        foreach (Match m in Regex.Matches(sistem.Calistir(Powercfg, "/list").Cikti,
                     @"([0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12})\s+\(([^)]*)\)"))
            planlar[Guid.Parse(m.Groups[1].Value)] = m.Groups[2].Value;
        return planlar;
    }

    public override MaddeDurumu Oku()
    {
        var etkin = GucApi.EtkinPlan();
        var ad = Planlar().GetValueOrDefault(etkin, etkin.ToString());
        return new MaddeDurumu(etkin == GucApi.YuksekPerformans, ad, "Yüksek performans");
    }

    public override string Uygula()
    {
        var onceki = GucApi.EtkinPlan();
        if (!Planlar().ContainsKey(GucApi.YuksekPerformans))
        {
            // Using the same GUID as both source and destination gives the copy the well-known
            // GUID, so PlaniEtkinlestir can find it.
            var olustu = sistem.Calistir(Powercfg, $"-duplicatescheme {GucApi.YuksekPerformans} {GucApi.YuksekPerformans}");
            if (!olustu.Basarili)
                throw new InvalidOperationException("Yüksek performans planı oluşturulamadı: " + olustu.Cikti);
        }
        GucApi.PlaniEtkinlestir(GucApi.YuksekPerformans);
        return onceki.ToString();
    }

    public override void GeriAl(string eskiDeger) =>
        GucApi.PlaniEtkinlestir(Guid.Parse(eskiDeger));
}
