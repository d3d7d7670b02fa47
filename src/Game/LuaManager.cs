/*
 * Owns the single xLua environment. Awake creates it and registers a file loader. DoStarter then
 * requires Defines, builds the Scheduler table whose frame functions the Unity Update, LateUpdate
 * and FixedUpdate callbacks forward to, and finally runs LuaStarter and calls its Main with the
 * splash object. DoStarter must follow Awake.
 */
using System.IO;
using System;

using XLua;
using UnityEngine;
using Framework;

namespace Game
{
    /// <summary>
    /// Lua环境管理器
    /// 包含lua游戏主逻辑和更新调度逻辑
    /// </summary>
    public class LuaManager : MonoSingleton<LuaManager >
    {
        private LuaEnv _luaEnv;
        private LuaTable _updateTable;  //更新调度表

        private Action _updateAction;       //更新循环
        private Action _lateUpdateAction;
        private Action _fixedUpdateAction;

        public override void Awake()
        {
            base.Awake();
            _luaEnv = new LuaEnv();
            // Every require goes through LuaAppLoader, so local program files take precedence over
            // the copies in Resources.
            _luaEnv.AddLoader(LuaAppLoader);
        }
        /// <summary>
        /// 启动Lua主代码
        /// </summary>
        public void DoStarter(GameObject splashGO)
        {
            //预先加载一些Lua脚本
            _luaEnv.DoString("require 'Defines'", "chunk");       //定义一些全局变量等常量
            // This is built before LuaStarter runs, so the per-frame actions exist when the main
            // code starts.
            InitUpdateTable();

            LuaTable env = _luaEnv.NewTable();    //主代码信息表
            LuaTable meta = _luaEnv.NewTable();
            meta.Set<string, LuaTable>("__index", _luaEnv.Global);
            // Reads of missing keys fall through to the globals, while assignments made on env
            // stay in env.
            env.SetMetaTable(meta);  //设置原表  使得返回的主代码信息表可以访问全局表
            meta.Dispose();
            env.Set<string, LuaManager>("self", this);  //设置主代码信息表的self的值为当前LuaManager对象
            _luaEnv.DoString("require 'LuaStarter'","LuaStarter", env);   //执行Lua主代码
            
            // Main is read back from env, so it has to be present there once the chunk above has
            // run.
            Action<GameObject> luaMain = env.Get<Action<GameObject>>("Main");   //获取主代码信息表中Main函数
            CommonUtil.SafeInvoke<GameObject>(luaMain, splashGO);
        }
        public void Update()
        {
            CommonUtil.SafeInvoke(_updateAction);
        }
        public void LateUpdate()
        {
            CommonUtil.SafeInvoke(_lateUpdateAction);
        }
        public void FixedUpdate()
        {
            CommonUtil.SafeInvoke(_fixedUpdateAction);
        }
        /// <summary>
        /// Example: for filename "Scheduler", the first path tried is LocalProgramPath +
        /// "/Scheduler.bytes". The Resources fallback uses "Lua/Scheduler" with no extension, as
        /// Resources.Load expects.
        /// </summary>
        private byte[] LuaAppLoader(ref string filename)
        {
            string bytePath;

            //最高优先级是本地程序目录
            bytePath = PathConfig.LocalProgramPath + "/" + filename + ".bytes";
            if (File.Exists(bytePath))
            {
                return File.ReadAllBytes(bytePath);
            }
            //第二优先级是本地共享程序目录
            bytePath = PathConfig.LocalShareProgramPath + "/" + filename + ".bytes";
            if (File.Exists(bytePath))
            {
                return File.ReadAllBytes(bytePath);
            }
            //第三优先级是本地共享扩展程序目录
            bytePath = PathConfig.LocalShareAddonProgramPath + "/" + filename + ".bytes";
            if (File.Exists(bytePath))
            {
                return File.ReadAllBytes(bytePath);
            }
            //最低优先级是内部目录 Resources/Lua/
            bytePath = "Lua/" + filename;
            TextAsset text = Resources.Load<TextAsset>(bytePath);
            if (text != null)
            {
                return text.bytes;
            }
            // Returning null tells xLua that this loader did not find the module, so the remaining
            // loaders get a try.
            return null;
        }
        private void InitUpdateTable()
        {
            _updateTable = _luaEnv.NewTable();
            LuaTable meta = _luaEnv.NewTable();
            meta.Set<string, LuaTable>("__index", _luaEnv.Global);
            _updateTable.SetMetaTable(meta);
            meta.Dispose();
            _updateTable.Set<string, LuaManager>("self", this);
            // The Scheduler chunk runs with _updateTable as its environment. The three frame
            // functions are then read back from that table.
            _luaEnv.DoString("require 'Scheduler'","Scheduler",_updateTable);

            _updateAction = _updateTable.Get<Action>("Update");
            _lateUpdateAction = _updateTable.Get<Action>("LateUpdate");
            _fixedUpdateAction = _updateTable.Get<Action>("FixedUpdate");
        }
    }
}
