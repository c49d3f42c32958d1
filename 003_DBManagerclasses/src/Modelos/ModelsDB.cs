namespace DBManager.classes.Modelos
{
    /// <summary>
    /// Device model a database was made for, stored in ModelDB.ModelValue.
    /// </summary>
    public enum ModelsDB : ushort
    {
        MODEL1 = ModelDB.MODEL1,
        MODEL700 = 700
    }
}
