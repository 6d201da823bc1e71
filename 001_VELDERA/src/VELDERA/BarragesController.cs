using System.Collections.Generic;

namespace VELDERA
{
    /// <summary>
    /// 弹幕管理:保存从服务器获取的弹幕
    /// </summary>
    public class BarragesController : Singleton<BarragesController>
    {
        /// <summary>
        /// 当前场景的弹幕集合
        /// </summary>
        private List<BarrageConfig> barrages = new List<BarrageConfig>();

        /// <summary>
        /// 清空弹幕
        /// </summary>
        public void Clear()
        {
            barrages.Clear();
        }
    }
}
