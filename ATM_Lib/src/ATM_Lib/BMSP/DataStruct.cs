using System;
using System.Runtime.InteropServices;

namespace ATM_Lib.BMSP
{
    /// <summary>
    /// 所有BMSP协议的数据区的基类
    /// </summary>
    public abstract class DataStruct
    {
        /// <summary>
        /// 数据区转换时使用的临时byte[]
        /// </summary>
        protected Byte[] TmpArray;
        /// <summary>
        /// 将以byte[]方式存储的数据区还原成对应的结构
        /// </summary>
        /// <param name="_buf">待转换的byte[]</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract Boolean ArrayToStruct(Byte[] _buf);
        /// <summary>
        /// 将当前数据区结构转换成byte[]格式
        /// </summary>
        /// <param name="_buf">转换后的byte[]</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract Boolean ArrayFromStruct(out Byte[] _buf);
        /// <summary>
        /// 设置TmpArray的大小
        /// </summary>
        protected void SetTmpArrayLength(Int32 _len)
        {
            // The buffer is reused when the length already matches, so its old contents remain and
            // callers must overwrite every byte.
            if (TmpArray == null || TmpArray.Length != _len)
                TmpArray = new Byte[_len]; 
            return;
        }// SetTmpArrayLength() { }
    };// abstract class DataStruct
}
