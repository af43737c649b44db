/*
 * Builds a plain-text report of the till's state and saves it to disk. Rapor.Olustur writes a
 * header from SistemBilgisi and an optional measurement. It then adds an optional summary of
 * applied results, followed by every read item grouped by section, with names taken from
 * BolumAdlari. Kaydet writes that text to a timestamped file under the reports folder and returns
 * its path.
 */
using System.Text;

namespace Selrera.KasaHazirlama.Core;

public static class BolumAdlari
{
    /// <summary>
    /// Unlisted enum values fall back to the enum member name here, while Aciklama returns an empty
    /// string for them.
    /// </summary>
    public static string Ad(Bolum b) => b switch
    {
        Bolum.Guc => "Güç",
        Bolum.WindowsUpdate => "Windows Update",
        Bolum.BildirimReklam => "Bildirim ve reklam",
        Bolum.HazirUygulamalar => "Hazır uygulamalar",
        Bolum.AcilisProgramlari => "Açılış programları",
        Bolum.Gorunum => "Görünüm",
        Bolum.ArkaPlan => "Arka plan",
        Bolum.Servisler => "Servisler",
        Bolum.Kasa => "Kasa (saat, bölge, SelreraPOS)",
        _ => b.ToString()
    };

    /// <summary>Her bölümün kısa açıklaması.</summary>
    public static string Aciklama(Bolum b) => b switch
    {
        Bolum.Guc => "Uyku, ekran, USB güç tasarrufu (yazıcı / terazi kopması), hızlı başlatma. En önemli bölüm.",
        Bolum.WindowsUpdate => "Güncelleme kapatılmaz; yalnız zamanı yönetilir (yoğun saatte yeniden başlatma yok).",
        Bolum.BildirimReklam => "Müşteri ekranına ve satış ekranına bildirim, öneri, reklam düşmesin.",
        Bolum.HazirUygulamalar => "Kaldırılan uygulamalar geri alınamaz; gerekirse Microsoft Store'dan kurulur.",
        Bolum.AcilisProgramlari => "Açılışta çalışan programlar. Hepsi isteğe bağlı: teknisyen tek tek seçer.",
        Bolum.Gorunum => "Düşük donanımda fark eder. Oturumu kapatıp açınca etkili olur.",
        Bolum.ArkaPlan => "Telemetri, arka plan uygulamaları, zamanlanmış görevler.",
        Bolum.Servisler => "Kullanılmayan Windows servisleri. Güvenlik, güncelleme, yazıcı, ses, ağ ve kart okuyucu servislerine dokunulmaz.",
        Bolum.Kasa => "Saat dilimi, saat eşitleme, bölge biçimi; SelreraPOS kuruluysa Defender muafiyeti.",
        _ => ""
    };
}

public static class Rapor
{
    /// <summary>Kasada bırakılan kanıt: ne vardı, ne bulundu, ne yapıldı, ne hatalıydı.</summary>
    public static string Olustur(SistemBilgisi sistem, IEnumerable<OkunanMadde> maddeler,
                                 Olcum? olcum = null, IEnumerable<MaddeSonucu>? sonuclar = null, string? baslik = null)
    {
        var sb = new StringBuilder();
        sb.AppendLine($"SELRERA Kasa Hazırlama Servisi — {baslik ?? "Durum raporu"}");
        sb.AppendLine($"Tarih      : {DateTime.Now:dd.MM.yyyy HH:mm}");
        sb.AppendLine($"Bilgisayar : {sistem.BilgisayarAdi} ({Environment.UserName})");
        sb.AppendLine($"Windows    : {sistem.WindowsMetni}");
        // Memory is divided by 1024 three times (8589934592 bytes → 8 GB), but disk is divided by
        // 1e9 (256000000000 bytes → 256 GB), so the two figures use different units.
        sb.AppendLine($"Donanım    : {sistem.Islemci} · {sistem.BellekBayt / 1024.0 / 1024 / 1024:0.#} GB RAM · disk {sistem.SistemDiskiBayt / 1e9:0} GB");
        if (olcum != null) sb.AppendLine($"Ölçüm      : {olcum.Ozet}");
        sb.AppendLine();

        if (sonuclar != null)
        {
            // Materialised once so the two counts and the loop do not each enumerate the caller's
            // sequence.
            var liste = sonuclar.ToList();
            sb.AppendLine($"UYGULANANLAR ({liste.Count(s => s.Basarili)} başarılı, {liste.Count(s => !s.Basarili)} hata)");
            foreach (var s in liste)
                sb.AppendLine($"  {(s.Basarili ? "✔" : "✖")} {s.Madde.Baslik}{(s.Basarili ? "" : " — " + s.Mesaj)}");
            sb.AppendLine();
        }

        // Sections come out in enum value order, and items inside a section keep their input
        // order.
        foreach (var grup in maddeler.GroupBy(m => m.Madde.Bolum).OrderBy(g => g.Key))
        {
            // Turkish culture upper-cases i to İ, so "Servisler" prints as "SERVİSLER".
            sb.AppendLine(BolumAdlari.Ad(grup.Key).ToUpper(new System.Globalization.CultureInfo("tr-TR")));
            foreach (var om in grup)
            {
                // Durum! relies on OkunanMadde.Oku setting exactly one of Durum or Hata. The mark
                // is ? for an unread item, ✔ if it is already suitable, and ⚠ otherwise.
                var isaret = om.Hata != null ? "?" : om.Durum!.Uygun ? "✔" : "⚠";
                var ozet = om.Hata != null ? "okunamadı: " + om.Hata
                         : om.Durum!.Uygun ? om.Durum.Simdi
                         : om.Durum.Simdi + " → " + om.Durum.Hedef;
                sb.AppendLine($"  {isaret} {om.Madde.Baslik}: {ozet}");
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>Raporu <c>raporlar\</c> altına yazar. UTF-8 BOM'lu — not defteri TR metni düzgün okuyor.</summary>
    public static string Kaydet(string metin, string ad)
    {
        Directory.CreateDirectory(VeriKlasoru.Raporlar);
        // The timestamp has one-second resolution, so two saves with the same name in one second
        // write to the same file.
        var dosya = Path.Combine(VeriKlasoru.Raporlar, $"{ad}-{DateTime.Now:yyyyMMdd-HHmmss}.txt");
        // Passing true makes the encoder emit the UTF-8 byte order mark.
        File.WriteAllText(dosya, metin, new UTF8Encoding(true));
        return dosya;
    }
}
