namespace PaintCraft.Canvas
{
    /// <summary>
    /// Since commands follow the Command pattern, they must implement these specific methods.
    /// </summary>
    public interface ICanvasCommand
    {
        /// <summary>
        /// Untagged method that is executed before this command is executed.
        /// </summary>
        void BeforeCommand();

        /// <summary>
        /// Untagged method that is executed after this command is executed.
        /// </summary>
        void AfterCommand();

        /// <summary>
        /// Undoes the command.
        /// </summary>
        void Undo();

        /// <summary>
        /// ReDoes the command.
        /// </summary>
        void Redo();
    }
}
