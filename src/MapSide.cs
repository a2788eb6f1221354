/*
 * Side of the Speed Match board; the value indexes the per-side arrays of Board.
 */
public enum MapSide
{
    Star = 0,
    Moon = 1
}
