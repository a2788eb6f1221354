/*
 * Grid size of the AR block board that board-game managers use unless they override it: one side
 * of the Speed Match board.
 */
public class AR_Block_BoardPositionManager
{
    public static class AR_Block_BoardPositionVariable
    {
        public const int AR_BLOCK_BOARD_WIDTH_NUM = ARBoardVariable.GAME2_EACH_SIDE_WIDTH_HEIGHT;
        public const int AR_BLOCK_BOARD_HEIGHT_NUM = ARBoardVariable.GAME2_EACH_SIDE_WIDTH_HEIGHT;
    }
}
