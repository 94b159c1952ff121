// Stand-in for FreeSql.DataAnnotations: the mapping attributes the entities carry. MySqlOrm reads them.
namespace FreeSql.DataAnnotations;

/// <summary>Maps a class to a table; "db.table" names the database too.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class TableAttribute : Attribute
{
    public string? Name { get; set; }
}

/// <summary>Marks a property as a column. Properties without it are not mapped.</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ColumnAttribute : Attribute
{
    public string? Name { get; set; }

    public bool IsPrimary { get; set; }

    /// <summary>Filled by the database on insert, so inserts leave it out.</summary>
    public bool IsIdentity { get; set; }

    /// <summary>The stored type; enums are stored as their numbers whatever it says.</summary>
    public Type? MapType { get; set; }
}
