using VELDERA;

namespace RenveRel {
    public class AddCommandSetting : IBackableCommand
    {
        public LayoutInterface layoutInterface;
        public ModelConfig config;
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
                UIInput.Instance?.GetVELDERAInterface().startRecognition();
            });
        }

        public void Undo()
        {
            // Undo removes the last entry in the manager's list, so it expects the model this
            // command added to still be last.
            var list = VirtualObjectManger.Instance.GetVirtualObjects();
            layoutInterface.DeleteVirtualObject(list[list.Count - 1].gameObject);
        }
    }
}
