namespace RenveRel {
    /// <summary>
    /// 命令
    /// </summary>
    public interface MICommand
    {
        void Excute();
    }

    /// <summary>
    /// 可撤销的命令
    /// </summary>
    public interface IBackableCommand : MICommand
    {
        void Undo();
    }

    /// <summary>
    /// 命令管理:执行、撤销、恢复
    /// </summary>
    public interface ICommandManager
    {
        void ExcuteCommand(MICommand command);
        void Undo();
        void ReverseUndo();
    }
}
