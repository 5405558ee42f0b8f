/*
 * Maps between tiles and the nodes on them. ResolveNodeFromTile returns a tile's occupant, or the
 * actor itself when it is not a tile or the tile is empty. ResolveTileFromNode returns tiles
 * unchanged and a node's own tile when it has one; otherwise it looks up the tile at the actor's
 * cell position.
 */
using MonsterLove.Data;

    public static class FindUtils
    {
        public static IActor ResolveNodeFromTile(this IActor actor)
        {
            if (actor == null) return null;
            if(actor.Kind.genus == Genus.Tile)
            {
                var tile = actor.GetActorAs<Tile>().Occupant;
                if (tile != null)
                {
                    return tile;
                }
            }

            return actor;
        }

        public static IActor ResolveTileFromNode(IActor actor)
        {
            if(actor == null) return null;

            if(actor.Kind.genus == Genus.Tile) return actor;

            Tile found = null;

            if (actor.Kind.genus == Genus.Node)
            {
                found = actor.GetActorAs<Node>().Tile;
                if (found != null)
                {
                    return found;
                }
            }

            found = Main.GetManager<TileManager>().FindTileByCellPos(actor.Cell.CellPosition);
            return found;
        }
    }
