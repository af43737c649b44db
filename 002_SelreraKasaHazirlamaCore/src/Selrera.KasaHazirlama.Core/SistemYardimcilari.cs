/*
 * Runs PowerShell commands through an ISistem: each command gets a prefix that hides progress
 * output and switches console output to UTF-8, then travels Base64-encoded to powershell.exe under
 * the system directory.
 */
using System.Text;

namespace Selrera.KasaHazirlama.Core;

/// <summary>Yaygın komut yardımcıları</summary>
public static class SistemYardimcilari
{
    public static string Sistem32(string dosya) =>
        Path.Combine(Environment.SystemDirectory, dosya);

    public static string PowerShellYolu =>
        Path.Combine(Environment.SystemDirectory,
            "WindowsPowerShell", "v1.0", "powershell.exe");

    /// <summary>PowerShell komutunu Base64 kodlanmış olarak çalıştırır; çıktı UTF-8 okunur.</summary>
    public static KomutSonucu PowerShell(this ISistem sistem, string komut, int zamanAsimiSn = 300)
    {
        // The prefix runs first, so the UTF-8 output setting matches the UTF-8 decoding that
        // Calistir is given.
        var tam = "$ProgressPreference='SilentlyContinue'; " +
                  "[Console]::OutputEncoding=[Text.Encoding]::UTF8; " + komut;
        // -EncodedCommand expects Base64 of UTF-16LE bytes, which Encoding.Unicode produces.
        var kodlu = Convert.ToBase64String(Encoding.Unicode.GetBytes(tam));
        return sistem.Calistir(PowerShellYolu,
            $"-NoProfile -NonInteractive -ExecutionPolicy Bypass -EncodedCommand {kodlu}",
            Encoding.UTF8, zamanAsimiSn);
    }

    /// <summary>PowerShell tek tırnağı içinde güvenli metin</summary>
    public static string PsMetin(string s) => "'" + s.Replace("'", "''") + "'";
}
