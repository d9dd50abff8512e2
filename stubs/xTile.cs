// Stand-in for the game's map library (xTile): maps of named layers whose tiles carry properties.
using System.Collections.Generic;
using xTile.Dimensions;
using xTile.Layers;
using xTile.ObjectModel;
using xTile.Tiles;

namespace xTile
{
    public sealed class Map
    {
        public List<Layer> Layers { get; } = new();

        public void AddLayer(Layer layer) => this.Layers.Add(layer);

        public Layer GetLayer(string id) => this.Layers.Find(layer => layer.Id == id);
    }
}

namespace xTile.Dimensions
{
    public readonly record struct Size(int Width, int Height);

    public readonly record struct Location(int X, int Y);
}

namespace xTile.Layers
{
    public sealed class Layer
    {
        public Layer(string id, Size layerSize)
        {
            this.Id = id;
            this.Tiles = new Tile[layerSize.Width, layerSize.Height];
        }

        public string Id { get; }
        public Tile[,] Tiles { get; }
        public int LayerWidth => this.Tiles.GetLength(0);
        public int LayerHeight => this.Tiles.GetLength(1);
    }
}

namespace xTile.Tiles
{
    public sealed class Tile
    {
        public Dictionary<string, PropertyValue> Properties { get; } = new();
    }
}

namespace xTile.ObjectModel
{
    public sealed record PropertyValue(string Value)
    {
        public static implicit operator PropertyValue(string value) => new(value);

        public override string ToString() => this.Value;
    }
}
