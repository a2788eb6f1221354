/*
 * Start corner of a player on the Speed Match board: the board side (left or right), then the
 * corner of that side.
 */
public enum StartPos
{
    Left_TopLeft,
    Left_TopRight,
    Left_BottomLeft,
    Left_BottomRight,
    Right_TopLeft,
    Right_TopRight,
    Right_BottomLeft,
    Right_BottomRight
}
