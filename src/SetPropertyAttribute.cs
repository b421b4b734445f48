/*
 * Attribute recording a name and a settable dirty flag for a field.
 */
using UnityEngine;

public class SetPropertyAttribute : PropertyAttribute
{
    public string Name { get; private set; }
    public bool IsDirty { get; set; }

    public SetPropertyAttribute(string name)
    {
        this.Name = name;
    }
}
