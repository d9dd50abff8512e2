// Stand-in for the game's map library (xTile).
using System.Collections.Generic;
using xTile.Layers;
using xTile.ObjectModel;

namespace xTile
{
    public sealed class Map
    {
        public List<Layer> Layers { get; } = new();
    }
}

namespace xTile.Layers
{
    public sealed class Layer
    {
        public Layer(string id, int width, int height) => (this.Id, this.Tiles) = (id, new Tile[width, height]);

        public string Id { get; }
        public Tile[,] Tiles { get; }
        public int LayerWidth => this.Tiles.GetLength(0);
        public int LayerHeight => this.Tiles.GetLength(1);
    }

    /// <summary>
    /// Tile can be built directly here; xTile's Tile is abstract, with StaticTile and AnimatedTile.
    /// </summary>
    public sealed class Tile
    {
        public Dictionary<string, PropertyValue> Properties { get; } = new();
    }
}

namespace xTile.ObjectModel
{
    public sealed record PropertyValue(string Value)
    {
        public override string ToString() => this.Value;
    }
}
