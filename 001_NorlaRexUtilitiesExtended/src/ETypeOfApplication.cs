namespace NorlaRex.Utilities.InterfaceDef
{
    /// <summary>
    /// Type de l'application appelante, lu dans la clef typeOfApplication des appSettings
    /// </summary>
    public enum ETypeOfApplication
    {
        WEB,
        WINFORM,
        DEFAULT
    }
}
