using System.Collections.Generic;

namespace DBChecker;

/// <summary>
/// enthält alle wichtigen Konstanten, die von der Anwendung genutzt werden
/// </summary>
public static class Constants
{
    /// <summary>
    /// Prefix von allen Primärfeldern auf die aufgebaut wird
    /// </summary>
    public const string PrimaerfeldPraefix = "primaerfeld";

    /// <summary>
    /// Felder, die den Reorg erfolgreich reaparieren kann
    /// Tabelle und Feldnamen
    /// </summary>
    public static readonly Dictionary<string, string> FelderDieReorgRepariert = new()
    {
        {"ARCHIV", "Archivsystem"},
        {"ARCHIVSYSTEMKONFIGURATION", "Benutzer"},
        {"BANKVERB","Spesen"},
        {"BUCH", "OSSUmsatzArt;OSSSteuerSatz"},
        {"BUCHTEXT", "Textzeile1;Textzeile2"},
        {"CRM_PERSONENLINK", "Hauptadresse"},
        {"CRM_STATUS", "IstErledigtStatus"},
        {"DASHBOARDSYSTEMWIDGETS","ID"},
        {"DOKUMENT", "Typ"},
        {"EMAILKONTEN", "Aktiv;Antwortadresse;AnzeigeName;AufServerLoeschen;Besitzer;Bezeichnung;EingangServer;EingangPort;EingangBenutzer;EingangPasswort;Mailadresse;SmtpAuthentLogin;SmtpBenutzer;SmtpPasswort;SmtpPort;SmtpServer"},
        {"EMAILS", "BCC;Betreff;Datum;EMailKontenID;Empfaenger;Gelesen;Geloescht;Ident"},
        {"JOURNAL", "Alarm;Privatkontakt;TbxAutostart;Zyklus;KontaktartenID;StatusID"},
        {"JOURNALLINK", "Link"},
        {"KONTEN", "Autotext"},
        {"KOSTEN", "SVerteilung;TVerteilung;JVerteilung"},
        {"LAGER", "Auslagersperre"},
        {"MITARB", "FerientageBezogen"},
        {"PRODUKTIONSSCHRITT", "SchrittTyp;FertigungID"},
        {"KONTOAUSZUGSPOSITIONEN","BuchBetragArt"},
        {"KAUSZUG","BuchBetragArt"},
        {"KAUSZUGW", "BuchBetragArt"},
        {"OPOS","Betrag"},
        {"STAPELP","Datum"}
    };

    /// <summary>
    /// Liste von Tabellen die nach dem Prinzip von StandardXml aufgebaut worden sind, aber nachvollziehbar kein Präfix BK haben (BereichsKennung)
    /// </summary>
    public static readonly List<string> BekannteTabellenOhneBK = 
    [
        "INIFILES",
        "REORGANISATIONHISTORY"
    ];
}
