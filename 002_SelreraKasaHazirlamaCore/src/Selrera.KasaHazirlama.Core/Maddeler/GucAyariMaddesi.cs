/*
 * Reads, sets and restores one power setting of the active power plan through GucApi. Uygula reads
 * the current values before writing and returns them, with the plan GUID, as JSON. GeriAl writes
 * them back to that saved plan, even if another plan is active by then.
 */
namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Etkin planın bir güç ayarı. AC (şebeke) değeri her zaman yazılır; DC (pil) değeri yalnız hedefi
/// verilmişse ve bilgisayarda bulunuyorsa yazılır.
/// </summary>
public sealed class GucAyariMaddesi(string kimlik, string baslik, string aciklama,
    Oneri oneri, Guid grup, Guid ayar, uint hedefAc, uint? hedefDc, Func<uint, string> bicim)
    : MaddeTabani(kimlik, Bolum.Guc, baslik, aciklama, oneri)
{
    public override MaddeDurumu Oku()
    {
        if (GucApi.Oku(GucApi.EtkinPlan(), grup, ayar) is not ({ } ac, var dc))
            return new MaddeDurumu(Uygun: true, "Yok", bicim(hedefAc));

        // Example: with hedefAc 0 and hedefDc 600, reading ac 0 and dc 300 gives Uygun false and
        // Simdi as bicim(0) followed by " (pilde bicim(300))". With hedefDc null, the DC value is
        // neither compared nor shown.
        return new MaddeDurumu(
            Uygun: ac == hedefAc && (hedefDc is null || dc is null || dc == hedefDc),
            Simdi: bicim(ac) + (hedefDc is not null && dc is { } d && d != ac ? $" (pilde {bicim(d)})" : ""),
            Hedef: bicim(hedefAc));
    }

    public override string Uygula()
    {
        var plan = GucApi.EtkinPlan();
        if (GucApi.Oku(plan, grup, ayar) is not ({ } ac0, var dc0))
            throw new InvalidOperationException("Güç ayarı bu bilgisayarda yok");

        GucApi.Yaz(plan, grup, ayar, ac: hedefAc, dc: hedefDc is null || dc0 is null ? null : hedefDc);
        return System.Text.Json.JsonSerializer.Serialize(new Eski(plan, ac0, dc0));
    }

    private sealed record Eski(Guid Plan, uint Ac, uint? Dc);

    public override void GeriAl(string eskiDeger)
    {
        var eski = System.Text.Json.JsonSerializer.Deserialize<Eski>(eskiDeger)
            ?? throw new InvalidOperationException("Yedek bozuk");
        GucApi.Yaz(eski.Plan, grup, ayar, ac: eski.Ac, dc: eski.Dc);
    }
}
