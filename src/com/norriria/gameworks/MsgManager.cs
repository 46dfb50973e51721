/*
 * Defines an event handler signature taking an integer key and variadic arguments, plus global
 * event codes in ranges: lifecycle and localization from 1000, in-app purchase from 6000.
 */
using UnityEngine;

namespace com.norriria.gameworks
{
    public delegate void OnEvent(int key, params object[] param);

    public enum TGlobalEvents
    {
        PAUSE_GAME = 1000, //游戏暂停
        LIVE_GAME = 1001, //游戏继续
        APP_ISBACKGROUND = 1002, //退到后台
        APP_ISFOCUS = 1003, //回到前台
        UI_LOCALIZE = 1004, // 本地化文字，切换语言

        //内购
        RECORD_PURCHASE_REQUEST = 6000, //请求
        RECORD_PURCHASE_PURCHASE_SUCCESS = 6001, //到账成功
        RECORD_PURCHASE_PURCHASE_FAIL = 6002, //到账失败
        RECORD_PURCHASE_PURCHASE_SUCCESSONLY = 6003, //只是购买成功
    }
}
