/*
 * Exposes three static operations of Framework.ShaderUtil to Lua through xLua: handing over a
 * Framework.Resource, clearing, and looking up a shader by name. __Register builds an instance
 * table with nothing in it, then a class table whose named entries point at the static callbacks
 * below. Each callback reads its arguments from the Lua stack, calls the C# method, and returns
 * how many values it pushed back. Any C# exception is turned into a Lua error that carries the
 * exception text.
 */
using XLua;
using System;

namespace XLua.CSObjectWrap
{
    public class FrameworkShaderUtilWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Framework.ShaderUtil);
			// Begin and End bracket the instance registrations; nothing is registered between
			// them, so Lua gets no instance members for this type.
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0, -1);
			
			Utils.EndObjectRegister(type, L, translator, null, null, null, 
			    null, null);

			Utils.BeginClassRegister(type, L, __CreateInstance, 4, 0, 0);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "SetResource", _m_SetResource_xlua_st_);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "Clear", _m_Clear_xlua_st_);
			Utils.RegisterFunc(L, Utils.CLS_IDX, "Find", _m_Find_xlua_st_);
            
            
            
			Utils.EndClassRegister(type, L, translator);
        }
		
		
		/// <summary>
		/// Constructing this type from Lua always ends in a Lua error, because this callback raises
		/// one instead of creating an object.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(RealStatePtr L)
		{
			
			try {
				return LuaAPI.luaL_error(L, "Framework.ShaderUtil does not have a constructor!");
			} catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
		}
		
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_SetResource_xlua_st_(RealStatePtr L)
        {
		    try {
            
            
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
		    {
		        // In a static call the first Lua argument is the resource itself, not a receiver;
		        // the translator converts that Lua value to the C# type.
		        Framework.Resource _resource = (Framework.Resource)translator.GetObject(L, 1, typeof(Framework.Resource));
		        
				Framework.ShaderUtil.SetResource( _resource );
                
                
                
                return 0;
            }
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Clear_xlua_st_(RealStatePtr L)
        {
		    try {
            
            
            
            
            
                
                {
                    
                    Framework.ShaderUtil.Clear(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Find_xlua_st_(RealStatePtr L)
        {
		    try {
            
            
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
            
            
            
            
            
                
                {
                    // A Lua number in slot 1 arrives as its string form, so Find(5) looks up "5".
                    string _name = LuaAPI.lua_tostring(L, 1);
                        
                    
                    
                    
				    
                    UnityEngine.Shader __csresult = Framework.ShaderUtil.Find( _name );
                    translator.Push(L, __csresult);
                        
                    
                    
                    
                    // One result, the shader pushed just above, is returned to Lua.
                    return 1;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
		
		
		
    }
}
