using System.Collections.Generic;
using System.Drawing;

namespace WiseDetector.Common
{
    /// <summary>
    /// An object's settings and training entries, kept as &lt;obj&gt;/&lt;obj&gt;.json. Colours
    /// and crops are written through their type converters ("Red", "" for Color.Empty,
    /// "x, y, w, h"); a list the file leaves out stays an empty list after a load.
    /// </summary>
    public class LearnData
    {
        public int Sensitivity { get; set; } = 80;
        public List<Color> Color { get; set; } = new List<Color>();
        public List<ModelData> ModelDatas { get; set; } = new List<ModelData>();
    }

    public class ModelData
    {
        public SelectImage SeletImage { get; set; }
    }

    public class SelectImage
    {
        public string Name { get; set; }
        public Rectangle Crop { get; set; }
    }
}
