/*
 * Applies a chosen list of IMadde items in order and can later undo them. Uygula can first create
 * a Windows restore point. It then calls each item's Uygula, records the returned previous value
 * in a YedekDosyasi, and saves that file through YedekDeposu after every success, while Gunluk
 * logs each step. GeriAl reads such a file back, matches records to a catalog by Kimlik, and
 * restores previous values newest first. It then stamps the file with the undo time. A failing
 * item is reported and skipped in both directions, so one error never stops the rest.
 */
namespace Selrera.KasaHazirlama.Core;

/// <summary>Uygulama sonucu — madde başına</summary>
public sealed record MaddeSonucu(IMadde Madde, bool Basarili, string Mesaj);

/// <summary>Maddeleri verilen sıraya göre uygular, her birinin önceki değerini yedeğe yazar.</summary>
public sealed class Uygulayici
{
    /// <summary>
    /// Used only for the Windows description stored in the backup file.
    /// </summary>
    private readonly SistemBilgisi _sistem;
    public Uygulayici(SistemBilgisi sistem) => _sistem = sistem;

    /// <summary>Madde hata verirse durmaz, sonrakilere geçer. İstenirse önce sistem geri
    /// yükleme noktası oluşturulur. Geriye (madde sonuçları, yedek yolu) döner.</summary>
    public (List<MaddeSonucu> sonuclar, string? yedek) Uygula(
        IReadOnlyList<IMadde> maddeler,
        IProgress<string>? ilerleme = null,
        bool geriYuklemeNoktasi = true)
    {
        var sonuclar = new List<MaddeSonucu>();
        // An empty list returns at once, before the data folder is prepared or a restore point is
        // made, with a null backup path.
        if (maddeler.Count == 0) return (sonuclar, null);

        VeriKlasoru.Hazirla();

        if (geriYuklemeNoktasi)
        {
            ilerleme?.Report("Sistem geri yükleme noktası oluşturuluyor…");
            // The result is only a message, and a failed restore point does not stop the run.
            // Exceptions other than the three caught inside GeriYuklemeNoktasi still propagate
            // from here.
            var nokta = GeriYuklemeNoktasi("SELRERA Kasa Hazırlama öncesi");
            ilerleme?.Report(nokta);
            Gunluk.Yaz(nokta);
        }

        var yedek = new YedekDosyasi { Windows = _sistem.WindowsMetni };
        // Stays null if every item fails, because the file is first written after the first
        // success.
        string? yedekYolu = null;

        int n = 0;
        foreach (var madde in maddeler)
        {
            n++;
            ilerleme?.Report($"[{n}/{maddeler.Count}] {madde.Baslik}");
            try
            {
                string eskiDeger = madde.Uygula();
                // A record is added only after Uygula returns, so failed items leave nothing to
                // undo.
                yedek.Kayitlar.Add(new(madde.Kimlik, madde.Baslik, eskiDeger, DateTime.Now));
                // The path returned by the previous save is passed back in. The file is rewritten
                // after each item, so a crash midway still leaves the changes made so far
                // recorded.
                yedekYolu = YedekDeposu.Kaydet(yedek, yedekYolu);   // her madde sonrası — güvenli
                sonuclar.Add(new(madde, true, "Uygulandı"));
                Gunluk.Yaz("UYGULANDI  " + madde.Kimlik + "  eski=" + Kisalt(eskiDeger));
            }
            catch (Exception hata)
            {
                // The exception is caught per item, so the loop continues with the next item.
                sonuclar.Add(new(madde, false, hata.Message));
                Gunluk.Yaz("HATA       " + madde.Kimlik + "  " + hata.Message);
                ilerleme?.Report("   ✖ " + hata.Message);
            }
        }
        return (sonuclar, yedekYolu);
    }

    /// <summary>Listede olmayan / geri alınamaz maddeler sessizce atlanır, rapora yazılır.</summary>
    public static List<string> GeriAl(
        string yedekYolu, IReadOnlyList<IMadde> katalog,
        IProgress<string>? ilerleme = null)
    {
        var yedek = YedekDeposu.Oku(yedekYolu);
        var rapor = new List<string>();

        // Reverse order undoes the latest change first, so items that touched the same setting end
        // at the oldest saved value.
        foreach (var k in yedek.Kayitlar.AsEnumerable().Reverse())
        {
            // Records are matched by Kimlik. A record with no catalog entry, or whose item reports
            // it cannot be undone, is listed in the report without any change.
            var madde = katalog.FirstOrDefault(x => x.Kimlik == k.Kimlik);
            string satir;
            if (madde is null)
                satir = $"– {k.Baslik}: bu bilgisayarda artık yok, atlandı";
            else if (!madde.GeriAlinabilir)
                satir = $"– {k.Baslik}: geri alınamaz ({k.EskiDeger})";
            else
            {
                try
                {
                    madde.GeriAl(k.EskiDeger);
                    satir = "✔ " + k.Baslik;
                    Gunluk.Yaz("GERI ALINDI  " + k.Kimlik);
                }
                catch (Exception hata)
                {
                    satir = "✖ " + k.Baslik + ": " + hata.Message;
                    Gunluk.Yaz("GERI ALMA HATASI  " + k.Kimlik + "  " + hata.Message);
                }
            }
            rapor.Add(satir);
            ilerleme?.Report(satir);
        }

        // GeriAlindi is set even when some records failed or were skipped, and the file is saved
        // back to the same path.
        yedek.GeriAlindi = DateTime.Now;
        YedekDeposu.Kaydet(yedek, yedekYolu);
        return rapor;
    }

    /// <summary>Sistem geri yükleme noktası — olmazsa olmaz değil; oluşturulamazsa araç kendi yedeğiyle devam eder</summary>
    public static string GeriYuklemeNoktasi(string aciklama)
    {
        try
        {
            // Uses the SystemRestore WMI class in root\default.
            using var sr = new System.Management.ManagementClass(
                @"\\.\root\default", "SystemRestore", null);
            var girdi = sr.GetMethodParameters("CreateRestorePoint");
            girdi["Description"] = aciklama;
            girdi["RestorePointType"] = 12;          // MODIFY_SETTINGS
            girdi["EventType"] = 100;                // BEGIN_SYSTEM_CHANGE
            var sonuc = Convert.ToInt32(
                sr.InvokeMethod("CreateRestorePoint", girdi, null)?["ReturnValue"] ?? -1);
            return sonuc == 0
                ? "✔ Geri yükleme noktası oluşturuldu"
                : $"⚠ Geri yükleme noktası oluşturulamadı (kod {sonuc}) — Sistem Koruması kapalı olabilir. Araç kendi yedeğini yine alır.";
        }
        catch (Exception ex) when (ex is System.Management.ManagementException ||
                                   ex is UnauthorizedAccessException ||
                                   ex is System.Runtime.InteropServices.COMException)
        {
            return "⚠ Geri yükleme noktası oluşturulamadı (" + ex.Message +
                   "). Araç kendi yedeğini yine alır.";
        }
    }

    /// <summary>
    /// Keeps the first 200 characters and appends an ellipsis, so long previous values stay on one
    /// short log line.
    /// </summary>
    private static string Kisalt(string s) => s.Length <= 200 ? s : s[..200] + "…";
}
