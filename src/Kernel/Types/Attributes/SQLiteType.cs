/*
 * Serializable SQLite column type names; CATEGORY and DATETIME sit beside SQLite's own classes.
 */
using System;

namespace IxlaRia.Kernel.Types.Attributes
{
    [Serializable]
    public enum SQLiteType
    {
        BLOB,
        CATEGORY,
        DATETIME,
        INTEGER,
        REAL,
        TEXT
    }
}
