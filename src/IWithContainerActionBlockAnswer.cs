/*
 * A placed block with an option panel (loop count or if condition) that the command manager
 * closes when another action needs the editor.
 */
public interface IWithContainerActionBlockAnswer
{
    void CloseContainerPanel(bool isClosedByClick = true);
}
