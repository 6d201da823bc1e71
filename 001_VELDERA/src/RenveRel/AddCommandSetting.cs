using VELDERA;

namespace RenveRel {
    public class AddCommandSetting : IBackableCommand
    {
        public LayoutInterface layoutInterface;
        public ModelConfig config;
        public VirtualObject virtualObject;
        public AddCommandSetting(LayoutInterface layoutInterface, ModelConfig config)
        {
            this.layoutInterface = layoutInterface;
            this.config = config;

        }
        public void Excute()
        {
            // Recognition stays paused while the model loads and resumes only in the add callback.
            UIInput.Instance?.GetVELDERAInterface().stopRecognition();      
            layoutInterface.AddVirtualObject(config, (go) =>
            {
                virtualObject = VirtualObjectManger.Instance.GetVirtualObjects().FindLast((VirtualObject vo) => vo.gameObject == go);
                UIInput.Instance?.GetVELDERAInterface().startRecognition();
            });
        }

        public void Undo()
        {
            // Undo removes the model of the entry this command added, wherever it now sits in the
            // manager's list; undoing a delete reuses that entry for the restored model.
            layoutInterface.DeleteVirtualObject(virtualObject?.gameObject);
        }
    }
}
