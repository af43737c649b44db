namespace Selrera.KasaHazirlama.Core;

/// <summary>Bir komutun çıkış kodu ve çıktısı</summary>
public sealed record KomutSonucu(int Kod, string Cikti)
{
    public bool Basarili => Kod == 0;
}
