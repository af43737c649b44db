namespace Selrera.KasaHazirlama.Core;

/// <summary>Bir maddenin okunmuş hâli: madde + durumu + okunamadıysa hata mesajı.</summary>
public sealed record OkunanMadde(IMadde Madde, MaddeDurumu? Durum, string? Hata)
{
    public static OkunanMadde Oku(IMadde m)
    {
        try { return new OkunanMadde(m, m.Oku(), null); }
        catch (Exception e) { return new OkunanMadde(m, null, e.Message); }
    }
}
