using System.Text.Json;
using System.Text.RegularExpressions;

namespace Selrera.KasaHazirlama.Core.Maddeler;

/// <summary>
/// Bilgisayardaki Appx paket adları: tüm kullanıcılara kurulu olanlar ve yeni kullanıcılara hazır
/// bekleyenler (provisioned). PowerShell'e bir kez sorulur; bir kaldırmadan sonra yeniden sorulur.
/// </summary>
public sealed class UygulamaListesi(ISistem sistem)
{
    private const string Komut = "ConvertTo-Json -Compress -InputObject @(@(Get-AppxPackage -AllUsers | " +
        "ForEach-Object { $_.Name }) + @(Get-AppxProvisionedPackage -Online | ForEach-Object { $_.DisplayName }) | " +
        "Sort-Object -Unique)";

    private List<string>? adlar;

    private List<string> Adlar()
    {
        if (adlar is not null) return adlar;
        var k = sistem.PowerShell(Komut, 300);
        if (!k.Basarili)
            throw new InvalidOperationException("Uygulama listesi alınamadı: " + k.Cikti);
        return adlar = JsonSerializer.Deserialize<List<string>>(
            k.Cikti.Split('\n').Last(l => l.TrimStart().StartsWith('['))) ?? [];
    }

    /// <summary>Desenlerden (PowerShell joker karakteri <c>*</c>, büyük/küçük harf ayrılmaz) birine
    /// uyan paket adları.</summary>
    public List<string> Eslesenler(IEnumerable<string> desenler)
    {
        var kaliplar = desenler.Select(d => new Regex("^" + Regex.Escape(d).Replace(@"\*", ".*") + "$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)).ToList();
        return Adlar().Where(a => kaliplar.Any(k => k.IsMatch(a))).ToList();
    }

    /// <summary>Bir sonraki okumada liste yeniden sorulsun.</summary>
    public void Yenile() => adlar = null;
}

/// <summary>
/// Hazır gelen uygulamaları tüm kullanıcılardan ve hazır bekleyen listeden kaldırır. Geri alınamaz:
/// kaldırılan uygulama ancak Microsoft Store'dan yeniden kurulur.
/// </summary>
public sealed class UygulamaMaddesi(ISistem sistem, UygulamaListesi uygulamalar, string kimlik, string baslik,
    string aciklama, Oneri oneri, params string[] desenler)
    : MaddeTabani(kimlik, Bolum.HazirUygulamalar, baslik, aciklama, oneri)
{
    public override bool GeriAlinabilir => false;

    public override MaddeDurumu Oku()
    {
        var kurulu = uygulamalar.Eslesenler(desenler);
        return new MaddeDurumu(kurulu.Count == 0,
            kurulu.Count == 0 ? "Kurulu değil" : "Kurulu: " + string.Join(", ", kurulu), "Kaldırılmış");
    }

    /// <returns>Kaldırılan paketlerin adları.</returns>
    public override string Uygula()
    {
        var kurulu = uygulamalar.Eslesenler(desenler);
        if (kurulu.Count == 0) return "";
        var k = sistem.PowerShell("$ErrorActionPreference = 'Stop'; " +
            $"foreach ($a in @({string.Join(", ", kurulu.Select(SistemYardimcilari.PsMetin))})) {{ " +
            "Get-AppxPackage -AllUsers -Name $a | Remove-AppxPackage -AllUsers; " +
            "Get-AppxProvisionedPackage -Online | Where-Object DisplayName -eq $a | " +
            "Remove-AppxProvisionedPackage -Online | Out-Null }", 900);
        uygulamalar.Yenile();   // yarıda kalsa da liste değişmiş olabilir
        if (!k.Basarili)
            throw new InvalidOperationException("Uygulama kaldırılamadı: " + k.Cikti);
        return string.Join(", ", kurulu);
    }

    public override void GeriAl(string eskiDeger) =>
        throw new NotSupportedException("Kaldırılan uygulamalar geri getirilemez; gerekirse Microsoft Store'dan kurulur.");
}
