using Microsoft.Win32;

namespace Selrera.KasaHazirlama.Core;

/// <summary>
/// Kayıt defterine ve dış işlemlere erişimi soyutlayan arayüz; maddeler sisteme yalnızca bunun
/// üzerinden dokunur.
/// </summary>
public interface ISistem
{
    /// <summary>Kayıt defteri değerini okur (değer yoksa ya da anahtar yoksa <see langword="null"/> döndürür).</summary>
    object? KayitOku(string anahtar, string ad);

    /// <summary>Kayıt defteri değerinin türünü okur (değer yoksa <see langword="null"/> döndürür).</summary>
    RegistryValueKind? KayitTuru(string anahtar, string ad);

    /// <summary>Kayıt defterine bir değer yazar.</summary>
    void KayitYaz(string anahtar, string ad, object deger, RegistryValueKind tur);

    /// <summary>Kayıt defterinden bir değeri siler.</summary>
    void KayitSil(string anahtar, string ad);

    /// <returns>Anahtar varsa <see langword="true"/>.</returns>
    bool AnahtarVar(string anahtar);

    /// <summary>Dış bir işlem çalıştırır ve sonucunu döndürür.</summary>
    /// <param name="cikti">Çıktının kodlaması.</param>
    /// <param name="zamanAsimiSn">Saniye cinsinden zaman aşımı.</param>
    KomutSonucu Calistir(string dosya, string argumanlar, System.Text.Encoding? cikti = null, int zamanAsimiSn = 120);
}
