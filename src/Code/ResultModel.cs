/*
 * Generic reply envelope that carries a payload in data alongside success, status, code, msg,
 * error and dicts, plus two timestamps. The constructor stamps fwsj with the local time at
 * creation. czsj is left at default until set, and code starts at 0.
 */
using System;

namespace Code
{
    public class ResultModel<T>
    {        

        public ResultModel()
        {            
            fwsj = DateTime.Now;  
        }

        //data
        public T data { get; set; }

        public object dicts { get; set; }

        public bool success { get; set; }

        public int status { get; set; }

        public string msg { get; set; }

        /// <summary>
        /// 错误
        /// </summary>
        public string error { get; set; }

        public DateTime czsj { get; set; }

        /// <summary>
        /// 服务时间
        /// </summary>
        public DateTime fwsj { get; set; }

        private int _code = 0;
        public int code
        {
            get { return _code; }
            set { _code = value; }
        }
    }
   
}
