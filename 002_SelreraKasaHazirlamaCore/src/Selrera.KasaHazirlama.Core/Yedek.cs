using System.Text.Json;

namespace Selrera.KasaHazirlama.Core;

/// <summary>Yedekteki bir madde: uygulanmadan önceki değeri (maddenin <c>Uygula</c> dönüşü).</summary>
public sealed record YedekKaydi(string Kimlik, string Baslik, string? EskiDeger, DateTime Zaman);

/// <summary>Bir uygulamanın yedeği: kim, ne zaman, hangi Windows'ta, hangi maddeler.</summary>
public sealed class YedekDosyasi
{
    public DateTime Zaman { get; set; } = DateTime.Now;
    public string Kullanici { get; set; } = Environment.UserName;
    public string Windows { get; set; } = "";
    public List<YedekKaydi> Kayitlar { get; set; } = [];

    /// <summary>Geri alındıysa ne zaman; alınmadıysa <see langword="null"/>.</summary>
    public DateTime? GeriAlindi { get; set; }
}

/// <summary>Yedekler <c>yedekler\</c> altında JSON olarak durur.</summary>
public static class YedekDeposu
{
    private static readonly JsonSerializerOptions Secenekler = new() { WriteIndented = true };

    /// <summary>Yedeği yazar; <paramref name="yol"/> yoksa yeni dosya açar. Yazılan dosyanın yolunu döndürür.</summary>
    public static string Kaydet(YedekDosyasi yedek, string? yol)
    {
        Directory.CreateDirectory(VeriKlasoru.Yedekler);
        yol ??= Path.Combine(VeriKlasoru.Yedekler, $"yedek-{DateTime.Now:yyyyMMdd-HHmmss-fff}.json");
        File.WriteAllText(yol, JsonSerializer.Serialize(yedek, Secenekler));
        return yol;
    }

    public static YedekDosyasi Oku(string yol) =>
        JsonSerializer.Deserialize<YedekDosyasi>(File.ReadAllText(yol))
        ?? throw new InvalidOperationException("Yedek bozuk: " + yol);

    /// <summary>Kayıtlı yedekler, en yenisi önce. Okunamayan (bozuk, yarım yazılmış) dosya listelenmez.</summary>
    public static List<(string Yol, YedekDosyasi Yedek)> Listele() =>
        !Directory.Exists(VeriKlasoru.Yedekler) ? [] :
        Directory.GetFiles(VeriKlasoru.Yedekler, "*.json")
            .SelectMany(y =>
            {
                try { return new[] { (y, Oku(y)) }; }
                catch (JsonException) { return []; }
            })
            .OrderByDescending(y => y.Item2.Zaman)
            .ToList();
}
