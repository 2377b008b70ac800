using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Workshop full knight sheet (1024x1024).
/// </summary>
public class Workshop_Knight : Workshop_Base {

    public string knightName;

    public Workshop_Knight(string parent, string name) : base(parent, name) {
        throw new System.NotImplementedException();
    }

    public static List<Workshop_Knight> GetAllList() {
        throw new System.NotImplementedException();
    }
}
