/*
 * Lets Lua scripts create and drive Game.AVProUIVideoPlayer objects through xLua. __Register fills
 * the instance tables with ten method callbacks and a getter and setter for each of the onStarted
 * and onPlayFinished callback lists, then a class table whose only entry point is the constructor.
 * Each instance callback fetches the translator for the Lua state, takes the receiving player from
 * stack slot 1 and any argument from slot 2, so Lua must use colon syntax such as player:Play().
 * Each returns the count of values it pushed: 0 for calls and setters, 1 for getters and the
 * constructor. A thrown C# exception becomes a Lua error carrying the exception text.
 */
using XLua;
using System;

namespace XLua.CSObjectWrap
{
    public class GameAVProUIVideoPlayerWrap 
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(Game.AVProUIVideoPlayer);
			// Begin and End bracket all instance registrations; the method, getter and setter
			// counts given here match the ten methods and two getter/setter pairs registered
			// below.
			Utils.BeginObjectRegister(type, L, translator, 0, 10, 2, 2, -1);
			
			// Only names registered here can be called on an instance from Lua; a public C# method
			// left out of this list cannot be reached from scripts.
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Awake", _m_Awake);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "OnDestroy", _m_OnDestroy);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Update", _m_Update);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "OpenFile", _m_OpenFile);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Seek", _m_Seek);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "SetIsLoop", _m_SetIsLoop);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Play", _m_Play);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Stop", _m_Stop);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Pause", _m_Pause);
			Utils.RegisterFunc(L, Utils.OBJ_META_IDX, "Resume", _m_Resume);
			
			
			// Getters and setters are registered separately by name, so a field could be readable
			// without being writable; both callback lists here get both.
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "onStarted", _g_get_onStarted);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "onPlayFinished", _g_get_onPlayFinished);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "onStarted", _s_set_onStarted);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "onPlayFinished", _s_set_onPlayFinished);
            
			Utils.EndObjectRegister(type, L, translator, null, null, null, 
			    null, null);

			// The class table gets no static members; construction from Lua goes through
			// __CreateInstance.
			Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
            
            
			Utils.EndClassRegister(type, L, translator);
        }
		
		
		[MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(RealStatePtr L)
		{
			
			try {
				ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
				
				// When Lua calls the class as a constructor, the class table itself sits in slot
				// 1, so a stack of exactly one item means a call with no arguments; any extra
				// argument skips this branch.
				if(LuaAPI.lua_gettop(L) == 1)
				{
					
					Game.AVProUIVideoPlayer __cl_gen_ret = new Game.AVProUIVideoPlayer();
					translator.Push(L, __cl_gen_ret);
				    
					return 1;
				}
				
			} catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
			// Reached only when the argument count did not match, giving an invalid-arguments
			// error instead of an object.
			return LuaAPI.luaL_error(L, "invalid arguments to Game.AVProUIVideoPlayer constructor!");
		}
		
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Awake(RealStatePtr L)
        {
		    try {
            
			    // The translator is looked up per call from the Lua state passed in, since this
			    // callback holds no state of its own.
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                // A receiver of another C# type makes this cast throw, and a null receiver makes
                // the later call throw; both end in the catch and surface as a Lua error.
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Awake(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_OnDestroy(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.OnDestroy(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Update(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Update(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_OpenFile(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
            
            
                
                {
                    // Slot 2 holds the path; a Lua number there arrives as its string form, e.g. 7
                    // becomes "7".
                    string _fullPath = LuaAPI.lua_tostring(L, 2);
                    
                    gen_to_be_invoked.OpenFile( _fullPath );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Seek(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
            
            
                
                {
                    // Lua numbers are doubles, so the cast to float may round, e.g. 0.1 reaches
                    // Seek as about 0.100000001.
                    float _pos = (float)LuaAPI.lua_tonumber(L, 2);
                    
                    gen_to_be_invoked.Seek( _pos );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_SetIsLoop(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
            
            
                
                {
                    // Lua truthiness applies: only nil and false read as false, so SetIsLoop(0)
                    // turns looping on.
                    bool _isLoop = LuaAPI.lua_toboolean(L, 2);
                    
                    gen_to_be_invoked.SetIsLoop( _isLoop );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Play(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Play(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Stop(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Stop(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Pause(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Pause(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        private static int _m_Resume(RealStatePtr L)
        {
		    try {
            
			    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            
            
            
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
            
            
                
                {
                    
                    gen_to_be_invoked.Resume(  );
                    
                    
                    
                    return 0;
                }
                
            
            
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            
        }
        
        
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_onStarted(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                // Slot 1 is the player whose field is being read; getters receive no other
                // argument.
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.onStarted);
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            // Reached only after a successful push, telling Lua one value is on the stack.
            return 1;
        }
		
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _g_get_onPlayFinished(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
                translator.Push(L, gen_to_be_invoked.onPlayFinished);
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            return 1;
        }
		
        
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_onStarted(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
                // Slot 2 holds the new value, converted to Game.LuaActionList; the assignment
                // replaces the whole list object rather than adding to it.
                gen_to_be_invoked.onStarted = (Game.LuaActionList)translator.GetObject(L, 2, typeof(Game.LuaActionList));
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            // Setters hand no values back to Lua.
            return 0;
        }
        
		
        [MonoPInvokeCallback(typeof(LuaDLL.lua_CSFunction))]
        static int _s_set_onPlayFinished(RealStatePtr L)
        {
		    try {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
                Game.AVProUIVideoPlayer gen_to_be_invoked = (Game.AVProUIVideoPlayer)translator.FastGetCSObj(L, 1);
                // Same conversion as the onStarted setter; any list held before is replaced, not
                // merged.
                gen_to_be_invoked.onPlayFinished = (Game.LuaActionList)translator.GetObject(L, 2, typeof(Game.LuaActionList));
            } catch(System.Exception e) {
				return LuaAPI.luaL_error(L, "c# exception:" + e);
			}
            return 0;
        }
        
		
		
		
		
    }
}
