namespace BatteryView.RalnovexPort
{
    /// <summary>
    /// 描述：端口基类
    /// </summary>
    public class RalnovexPortBase
    {
        /// <summary>
        /// 待输出信息处理句柄
        /// </summary>
        /// <param name="text"></param>
        public delegate void StringOutputHandle(string text);
        #region field
        /// <summary>
        /// 残协
        /// </summary>
        protected string _rxBuffer;
        /// <summary>
        /// 发送的命令行
        /// </summary>
        protected string _strcommand;               
        /// <summary>
        /// 命令发送结果
        /// </summary>
       protected SendResult _sendResult;
       #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public RalnovexPortBase()
        {
            _sendResult = SendResult.Send_Success;           
        }
        /// <summary>
        /// 获取残协
        /// </summary>
        public string RxBuffer
        {
            get
            {
                return _rxBuffer;
            }
        }
        /// <summary>
        /// 判断最近一次命令行发送结果是否成功
        /// </summary>
        /// <returns>true：成功，false：失败</returns>
        public bool IsSendSuccessful()
        {
            return _sendResult == SendResult.Send_Success;
        }
        /// <summary>
        /// 创建连接
        /// </summary>
        public virtual void Create(object obj)
        {
            ;
        }
        public virtual void ConfigBaudrate(int baudrate)
        {
            ;
        }
        /// <summary>
        /// 打开连接
        /// </summary>
        public virtual void Open()
        {
            ;
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        public virtual void Close()
        {
            ;
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public virtual void Dispose()
        {
            ;
        }
    }
}
