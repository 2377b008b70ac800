using System.Collections.Generic;

/// <summary>
/// A Workshop full knight sheet (1024x1024).
/// </summary>
public class Workshop_Knight : Workshop_Base {

    public string knightName;

    // Reads the .ini and the sheet; throws on a missing file or a sheet of the wrong size.
    public Workshop_Knight(string parent, string name) : base(parent, name) {
        Dictionary<string, string> keyValues = LoadIni();
        // Without a Name line the file name stands in, as in the pack description.
        knightName = keyValues.ContainsKey("Name") ? keyValues["Name"] : name;
        LoadTexture(1024, 1024);
    }

    public static List<Workshop_Knight> GetAllList() {
        return Workshop.workshopKnights;
    }
}
