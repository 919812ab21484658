using System;
using System.Linq;
using AnalysisBT;
using System.IO;

namespace DownloadService
{
    /// <summary>
    /// Kinds of source a model can report through Dmode; comments name the site or protocol each
    /// covers.
    /// </summary>
    public enum Downloadmode
    {
        Local,     //本地硬盘上下载多P任务
        Ordinarydownload ,
        WebPlayer9,     //Web视频
        iqiyi,         //QiYi 
        letv,          //Letv 下载
        baidu,        //百度 下载
        tudou,        //Tudou
        QQ,           //QQ 下载
        Hunantv,      //Hunantv 芒果TV
        Joy,          //JOY 点看 
        PPS,           //PPS 下载
        Sohu,          //搜狐
        Wasu,          //华数TV
        Youku,         //优酷
        Funshion,     //风行
        xunleiyun,
        magnet ,
        bt,           //Torrent BT下载
        ed2k,          //Ed2k 电驴
        gvod,          //Gvod
        thunder,      //迅雷 下载
        flashget,     //flashget下载
        qqdl,        //QQ高速下载
        jjhd,
    }
    public partial interface IDownloadModel
    {
        Downloadmode Dmode { get; }

        string GetName();
        /// <summary>
        /// 下载列表
        /// </summary>
        PlayList GetList { get; }
        /// <summary>
        /// 选则
        /// </summary>
        int SelectClearList { get; set; }
        string URL { get; }
        Uri MUri { get; }

        bool Issubtitle { get; set; }

        bool Initialization();

        long Length { get; }

        /// <summary>
        /// Serves the source's bytes between from and to as a stream, so a download can be fetched
        /// in ranges.
        /// </summary>
        Stream GetResponseStream(long from, long to);

        void Abort();

         /// <summary>
         /// Called with a speed figure as a long while data flows; may be unset.
         /// </summary>
         Action<long> OnSpeed { get; set; }
    }
}
