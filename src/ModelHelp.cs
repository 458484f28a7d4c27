using System;

/// <summary>
/// 数据模型的辅助标签类，用于添加GameObject扩展数据
/// </summary>
public class ModelHelp : Attribute
{
    /// <summary>
    /// 通过脚本方式的自动创建
    /// </summary>
    public bool IsCreated { get; set; }

    /// <summary>
    /// 对应的转存对象时属性名称
    /// </summary>
    public string FieldName { get; set; }

    /// <summary>
    /// 数据属性类型
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// 是基本的序列化数据
    /// </summary>
    public bool IsPrimaryKey { get; set; }


    /// <summary>
    /// 扩展数据
    /// </summary>
    /// <param name="isCreated"></param>
    /// <param name="fieldName"></param>
    /// <param name="type"></param>
    /// <param name="isPrimaryKey"></param>
    public ModelHelp(bool isCreated, string fieldName, string type, bool isPrimaryKey)
    {
        // Stores the four constructor arguments exactly as given, with no checks.
        this.IsCreated = isCreated;
        this.FieldName = fieldName;
        this.Type = type;
        this.IsPrimaryKey = isPrimaryKey;
    }

}
