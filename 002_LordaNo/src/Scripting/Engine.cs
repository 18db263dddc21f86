/*
 * Hosts a script interpreter around a root Block and its RunBlock. It builds the root with the
 * members of a Global object, the built-in types, Math and a this binding, all found by reflection
 * through the Declared attribute. It then parses script text into that root and evaluates it.
 * Calls go in order: construct, Initialise, then AddScript, Load, AddObject or AddFunction, then
 * Run or RunFunction; Clear tears the engine down. Errors go to the ScriptError event instead of
 * reaching the caller. Run and RunFunction record their threads so Stop can abort them, and alert,
 * confirm and prompt requests from Global are forwarded to this engine's events.
 */
using System;
using System.Threading;
using System.Reflection;
using System.Collections.Generic;

using PeldeLia;
using LordaNo.Scripting.Blocks;
using LordaNo.Scripting.Objects;

namespace LordaNo.Scripting
{
	public sealed class Engine
	{
		
		public event Objects.Errors.ScriptErrorEventHandler ScriptError;
		public event ScriptAlertEventHandler ScriptAlert;
		public event ScriptConfirmEventHandler ScriptConfirm;
		public event ScriptPromptEventHandler ScriptPrompt;
		
		/// <summary>
		/// Holds parsed declarations and registered names; null until Initialise and again after
		/// Clear, and AddScript returns false while it is null.
		/// </summary>
		Blocks.Block Root;
		/// <summary>
		/// Run-time state matching Root: Initialised tests only this field, and RunFunction binds
		/// each function to it before calling.
		/// </summary>
		RunBlock RootRunBlock;
		/// <summary>
		/// Keyed by runtime type, so a second global of the same type makes Dictionary.Add throw.
		/// AddGlobal then reports this and registers none of that object's members. This is also
		/// why Clear must run before Initialise is called again.
		/// </summary>
		Dictionary<Type, object> MyGlobalObjects = new Dictionary<Type, object>();

		bool MyBreakOnParse = true;
		bool MyAllowScriptId = true;
		Global MyGlobal;
		object MyOwner;

		public bool AllowScriptId
		{
			get
			{
				return this.MyAllowScriptId;
			}
			set
			{
				this.MyAllowScriptId = value;
			}
		}

		/// <summary>
		/// Threads currently inside RunFunction, used as a set (the bool value is always true) and
		/// guarded by lock(this).
		/// </summary>
		Dictionary<Thread, bool> RunFunctionThreads = new Dictionary<Thread, bool>();

		bool MyRunning;
		bool MyBackground;
		/// <summary>
		/// Thread executing RunScript, kept so Stop can abort a background run.
		/// </summary>
		Thread RunThread;
		public bool Running
		{
			get
			{
				return this.MyRunning;
			}
		}
		public bool Background
		{
			get
			{
				return this.MyBackground;
			}
		}

		#region Constructors

		/// <summary>
		/// Only Global is created here; Root does not exist until Initialise, so scripts cannot be
		/// added yet.
		/// </summary>
		public Engine(object NewOwner)
		{
			this.MyOwner = NewOwner; 
			MyGlobal = new Global(this);
			MyGlobal.ScriptAlert += new ScriptAlertEventHandler(MyGlobal_ScriptAlert);
			MyGlobal.ScriptConfirm += new ScriptConfirmEventHandler(MyGlobal_ScriptConfirm);
			MyGlobal.ScriptPrompt += new ScriptPromptEventHandler(MyGlobal_ScriptPrompt);
        }
        #endregion

        public bool BreakOnParse
		{
			get
			{
                return this.MyBreakOnParse;
            }
            set
            {
                this.MyBreakOnParse = value;
            }
        }
		public object Owner
		{
			get
			{
				return this.MyOwner;
			}
		}
		public Global global
		{
			get
			{
				return MyGlobal;
			}
		}

		/// <summary>
		/// The RunBlock gets a null parent, which makes it the outermost run-time scope.
		/// </summary>
		public void Initialise()
		{
			Root = this.InitialiseRoot();
			Root.Label = "Root";
			RootRunBlock = new RunBlock(Root, null);
		}

		#region MyEvents

		public void OnScriptAlert(string Message) 
		{
			if (this.ScriptAlert != null)
				this.ScriptAlert (Message);
		}

		public void OnScriptError(LordaNo.Scripting.Objects.Errors.ScriptErrorEventArgs Error) 
		{
            Tools.WriteLine("OnScriptError");
            if (this.ScriptError != null)
				this.ScriptError (this, Error);
		}

		#endregion

		/// <summary>
		/// Aborts the script thread, then every RunFunction thread, skipping whichever of them is
		/// the calling thread so a script can call Stop without aborting itself.
		/// </summary>
		public void Stop() 
		{
            PeldeLia.Tools.WriteLine("--- Stop -----");
			if (this.RunThread != null)
			{
				if ((this.RunThread.IsAlive == true) && (this.RunThread != Thread.CurrentThread))
				{
					try 
					{
						Thread T;
						T = this.RunThread;
						// Cleared before Abort so a second Stop does not abort the same thread
						// again.
						this.RunThread = null;
						T.Abort();
						// Set here because an aborted RunScript re-raises ThreadAbortException at
						// the end of its catch block and never reaches its own reset of MyRunning.
						this.MyRunning = false;
					} 
					catch (Exception Ex) 
					{
                        Tools.WriteLine(Ex.Message);
					}
				}
			}

			lock (this) 
			{
				foreach (KeyValuePair<Thread, bool> KV in this.RunFunctionThreads) 
				{
					Thread T;
					T = KV.Key;
					if (T != null)
					{
						if ((T.IsAlive == true) && (T != Thread.CurrentThread))
						{
							try 
							{
								T.Abort();
							} 
							catch (Exception Ex) 
							{
                                Tools.WriteLine(Ex.Message);
							}
						}
					}
				}
				
				// All entries are dropped, including the calling thread's own if it was skipped
				// above.
				this.RunFunctionThreads.Clear();
			}
		}

		public void Clear() 
		{
            PeldeLia.Tools.WriteLine("Clear Engine");
            // Stops execution first so no thread is still evaluating Root or RootRunBlock while
            // they are disposed.
            this.Stop();
			this.MyGlobalObjects.Clear();
			if (this.Root != null) 
			{
				this.Root.Dispose();
				this.Root = null;
			}
			if (this.RootRunBlock != null) 
			{
				this.RootRunBlock.Dispose();
				this.RootRunBlock = null;
            }
            PeldeLia.Tools.WriteLine("Engine Cleared");
        }
		
		public bool Initialised
		{
			get
			{
				if (this.RootRunBlock == null) 
					return false;
				else 
					return true;
			}
		}



		/// <summary>
		/// Order matters: Global members go in first, then the constructor of each built-in type
		/// under its script name (for example "Array" bound to ArrayObject's constructor), then
		/// Math and this.
		/// </summary>
		Blocks.Block InitialiseRoot()
		{
			Blocks.Block RootBlock = new Blocks.Block(null, this,null,-1);

            this.AddGlobal(RootBlock, global);

			this.AddType(RootBlock, "Function", typeof(FunctionObject));
			this.AddType(RootBlock, "Object", typeof(ScriptObjectObject));
			this.AddType(RootBlock, "String", typeof(StringObject));
			this.AddType(RootBlock, "Number", typeof(NumberObject));
			this.AddType(RootBlock, "Boolean", typeof(BooleanObject));
			this.AddType(RootBlock, "Array", typeof(ArrayObject));
			this.AddType(RootBlock, "Date", typeof(DateObject));
			this.AddType(RootBlock, "RegExp", typeof(RegExpObject));
			this.AddType(RootBlock, "Error", typeof(Objects.Errors.ErrorObject));
			
			this.AddStatic(RootBlock, "Math", new MathObject(this));

			if (this != null)
				RootBlock.AddVariable("this", new ThisObject(this), -1);

			return RootBlock;

		}

		public object GetGlobalObject(Type NewType) 
		{
			return this.MyGlobalObjects[NewType];
		}

		public void AddGlobal(object NewGlobal)
		{
			this.AddGlobal(this.Root, NewGlobal);
		}
		/// <summary>
		/// DeclaredOnly means inherited members are ignored. Only properties and methods carrying
		/// Declared are exposed, under the attribute's Name, or under the CLR name when Name is
		/// null or empty. Foreign members get the instance as Owner so calls reach this object.
		/// Fields and events are skipped even when marked.
		/// </summary>
		void AddGlobal (Blocks.Block B, object NewGlobal)
		{
			try
			{
				MyGlobalObjects.Add(NewGlobal.GetType(), NewGlobal);
				MemberInfo[] Members;
				Members = NewGlobal.GetType().GetMembers( BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				string MyName = null;
				object[] Declares;
				Declared Dec;
				PropertyObject NewProp;
				FunctionObject NewFunc;

					for(int i = 0; i < Members.Length;i++)
					{
						Declares = Members[i].GetCustomAttributes(typeof(Declared), true);
						if (Declares.Length > 0)
						{
							Dec = ((Declared)Declares[0]);
							if ((Dec.Name != null) && (Dec.Name.Length > 0))
							{
								MyName = Dec.Name;
							}
							else
							{
								MyName = Members[i].Name;
							}

							if (Members[i].MemberType == MemberTypes.Property)
							{
								NewProp = new PropertyObject(Members[i], this, Dec.Foreign);
								if (Dec.Foreign)
									NewProp.Owner = NewGlobal;
								B.AddVariable(MyName, NewProp, -1);
							}
							if (Members[i].MemberType ==  MemberTypes.Method)
							{
								NewFunc = new FunctionObject(Members[i], null, this, Dec.Foreign, Dec.HasScriptId);
								if (Dec.Foreign)
									NewFunc.Owner = NewGlobal;
								B.AddVariable(MyName, NewFunc, -1);
							}
						}

					}

			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}

		}
		/// <summary>
		/// Adds to Root, so it needs Initialise first.
		/// </summary>
		public void AddType (string NewName, Type NewType)
		{
			AddType(this.Root, NewName, NewType);
		}

		/// <summary>
		/// Normal and Static members are treated the same, as fixed values on the type's prototype.
		/// Only the first Constructor member is used. The script name is bound to that constructor
		/// function, not to the prototype, so a type with no declared constructor is bound to null.
		/// </summary>
		void AddType (Blocks.Block B, string NewName, Type NewType)
		{
			try
			{
				MemberInfo[] Members;
				// GetMembers() includes inherited public members, unlike AddGlobal.
				Members = NewType.GetMembers();
				Prototype TypePrototype = new Prototype( NewName, this);
				FunctionObject ConstructFunc = null;

				object[] Declares;
				DeclaredTypes Type;
				string MyName = null;
				for(int i = 0; i < Members.Length;i++)
				{
					Declares = Members[i].GetCustomAttributes(typeof(Declared), true);
					if (Declares.Length > 0)
					{
						Type = ((Declared)Declares[0]).DeclaredType;
						switch (Type)
						{
						case DeclaredTypes.Normal:
						if ((((Declared)Declares[0]).Name != null) && (((Declared)Declares[0]).Name.Length > 0))
						{
							MyName = ((Declared)Declares[0]).Name;
						}
						else
						{
							MyName = Members[i].Name;
						}

						if (Members[i].MemberType ==  MemberTypes.Property)
						{
							TypePrototype.setFixedSubValue(MyName, new PropertyObject(Members[i], this,false));
						}
						else
						{
							TypePrototype.setFixedSubValue(MyName, new FunctionObject(Members[i], null, this,false,false));
						}

						break;
						case DeclaredTypes.Static:
						if ((((Declared)Declares[0]).Name != null) && (((Declared)Declares[0]).Name.Length > 0))
						{
							MyName = ((Declared)Declares[0]).Name;
						}
						else
						{
							MyName = Members[i].Name;
						}

						if (Members[i].MemberType ==  MemberTypes.Property)
						{
							TypePrototype.setFixedSubValue(MyName, new PropertyObject(Members[i], this,false));
						}
						else
						{
							TypePrototype.setFixedSubValue(MyName, new FunctionObject(Members[i], null, this,false,false));
						}

						break;
						case DeclaredTypes.Constructor:

						if (TypePrototype.constructor == null)
						{
							ConstructFunc = new FunctionObject(Members[i], TypePrototype, this,false,false);
							ConstructFunc.IsConstructor = true;
							TypePrototype.constructor = ConstructFunc;
						}

						break;
					
				
						}
					}
				}

				B.AddVariable(NewName, ConstructFunc, -1);
			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}

			
		}
		
		/// <summary>
		/// Unlike AddType, members are set on the given instance itself and only Normal members are
		/// handled, so Static and Constructor markings are ignored here.
		/// </summary>
		void AddStatic(Blocks.Block B, string NewName, ScriptObject NewType)
		{
			try
			{
				MemberInfo[] Members;
				Members = (NewType.GetType()).GetMembers();

				object[] Declares;
				DeclaredTypes Type;
				string MyName = null;
				for(int i = 0; i < Members.Length;i++)
				{
					Declares = Members[i].GetCustomAttributes(typeof(Declared), true);
					if (Declares.Length > 0)
					{
						Type = ((Declared)Declares[0]).DeclaredType;
						switch (Type)
						{
						case DeclaredTypes.Normal:
						if ((((Declared)Declares[0]).Name != null) && (((Declared)Declares[0]).Name.Length > 0))
						{
							MyName = ((Declared)Declares[0]).Name;
						}
						else
						{
							MyName = Members[i].Name;
						}

						if (Members[i].MemberType ==  MemberTypes.Property)
						{
							NewType.setSubValue( MyName, null, new PropertyObject(Members[i], this, false));
						}
						else
						{
							NewType.setSubValue(MyName, null, new FunctionObject(Members[i], null, this,false,false));
						}

						break;

					
				
						}
					}
				}

				B.AddVariable(NewName, NewType, -1);
			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}
		}
		

		/// <summary>
		/// The wrapper is added to Root and, once Initialise has built it, to RootRunBlock's values
		/// as well, so later runs see the name at run time and not only as a declaration.
		/// </summary>
		public void AddObject(object Obj, string Name)
		{
			try
			{
				ForeignObject Foreign = new ForeignObject(Obj, this);
				this.Root.AddVariable(Name, Foreign, -1);

                if (this.RootRunBlock != null)
                    this.RootRunBlock.Set(Name, Foreign);

            }
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}

		}

		/// <summary>
		/// Besides binding the object under ObjName, each Declared property also becomes a
		/// top-level variable. It uses the attribute name but links to the CLR property name: a
		/// property Width with attribute name w becomes variable w, linked to Width. Methods are
		/// reachable only through ObjName, and RootRunBlock is not updated here.
		/// </summary>
		public void AddGlobalObject(object Obj, string ObjName, string NewHelpfulName)
		{
			
			try
			{
				ForeignObject Foreign = new ForeignObject(Obj, this);
				this.Root.AddVariable(ObjName, Foreign, -1);

				MemberInfo[] Ms = Obj.GetType().GetMembers(); 
				object[] Attribs;
				Declared Dec;
				string MyName;

				for (int i=0;i<Ms.Length;i++)
				{
					MyName = null;
					Attribs = Ms[i].GetCustomAttributes(typeof(Declared), true);
					if (Attribs.Length > 0)
					{
						Dec = (Declared)Attribs[0];
						if ((Dec.Name != null) && (Dec.Name.Length > 0))
							MyName = Dec.Name;
						else
							MyName = Ms[i].Name;

						if (Ms[i].MemberType == MemberTypes.Property)
						{
							this.Root.AddVariable(MyName, new LinkPropertyObject(Ms[i].Name, Foreign, this), -1);
						}
					}
				}
			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}
		}


		/// <summary>
		/// The ContainsKey check means a thread entering RunFunction again while already registered
		/// is recorded once.
		/// </summary>
		void AddFunctionThread() 
		{
			Thread T = Thread.CurrentThread;
			lock (this)
			{
				if (this.RunFunctionThreads.ContainsKey(T) == false)
				{
					this.RunFunctionThreads.Add(T, true);
				}
			}
		}
		/// <summary>
		/// Unregisters the calling thread so a later Stop will not try to abort it.
		/// </summary>
		void RemoveFunctionThread() 
		{
			Thread T = Thread.CurrentThread;
			lock (this)
			{
				if (this.RunFunctionThreads.ContainsKey(T) == true)
				{
					if (T != null)
					{
						if ((T.IsAlive) && (T != Thread.CurrentThread))
						{
							try 
							{
								T.Abort();
							} 
							catch (Exception Ex) 
							{
								Tools.WriteLine(Ex.Message);
							}
						}
					}
					this.RunFunctionThreads.Remove(T);
				}
			}
		}


		/// <summary>
		/// Returns null when the engine is not initialised or FO is null. On any failure it reports
		/// through ScriptError, unregisters the thread and returns a false BooleanObject rather
		/// than throwing.
		/// </summary>
		public ScriptObject RunFunction(FunctionObject FO, ScriptObject This, params ScriptObject[] Args)
		{
			ScriptObject RetVal;
			try 
			{
				if (this.Root == null || FO == null)
					return null;


				this.AddFunctionThread();
				// Binds the function to the root run-time scope so its free names resolve against
				// global values.
				FO.CurrentRunBlock = RootRunBlock;
				RetVal = FO.call(This, Args);
				this.RemoveFunctionThread();
			}
			catch (System.Reflection.TargetInvocationException Ex)
			{
                Tools.WriteLine("Script Abort");
                
                this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
				this.RemoveFunctionThread();
                RetVal = new BooleanObject(false, this);
			}
			catch (System.Exception Ex)
			{
                Tools.WriteLine("Run Function Error " + Ex.Message);
                
                // Other exceptions are unwrapped to the innermost one, so an exception wrapping an
                // ErrorException is reported as that ErrorException.
                while (Ex.InnerException != null)
				{
					Ex = Ex.InnerException;
				}
				Objects.Errors.ScriptErrorEventArgs N = new Objects.Errors.ScriptErrorEventArgs(Ex);
				this.OnScriptError(N);
				this.RemoveFunctionThread();
                RetVal = new BooleanObject(false, this);
            }
			
			return RetVal;
		}

		/// <summary>
		/// Only the file name labels errors: "scripts/main.js" is added as "main.js".
		/// </summary>
		public void Load(string FileName)
		{

			string LoadText;

			LoadText = PeldeLia.HCIO.Load(FileName);

			this.AddScript(LoadText, System.IO.Path.GetFileName(FileName));
		}


		/// <summary>
		/// Returns null only for empty text. The FunctionObject is created and given its body
		/// before parsing, so it is returned even when parsing reports errors or throws.
		/// </summary>
		public FunctionObject AddFunction(string NewScript, string HelpfulName, int NewLineNumber) 
		{
            #region CheckInput

            if ((NewScript == null) || (NewScript.Length == 0)) return null;
            #endregion

            FunctionObject Return = new FunctionObject(this, HelpfulName, NewLineNumber);

            Tools.WriteLine("*************** AddFunction ******************");
			try 
			{
				// The body block's parent is Root, so names the function does not declare resolve
				// to globals.
				Blocks.Block NeB = new Blocks.Block(this.Root,this, HelpfulName, NewLineNumber);
                Return.SetBody(NeB);
                List<string> Errors = Parse.Script(NeB, NewScript, this.BreakOnParse, HelpfulName, NewLineNumber);
				if (Errors != null)
				{
					// Each parse error string is reported as its own ScriptError.
					for (int i=0;i<Errors.Count;i++)
						this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(new Objects.Errors.ErrorException(new Objects.Errors.ErrorObject(new PeldeLia.Languages.LangText(Errors[i]),this))));
				}
			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
			}
            return Return;
		}

		/// <summary>
		/// Returns false when not initialised or when parsing throws. Empty text counts as success,
		/// and parse errors that come back as a list are reported but still return true.
		/// </summary>
		public bool AddScript(string NewScript, string HelpfulName)
		{
			#region CheckInput
			if (this.Root == null) return false;
			if ((NewScript == null) || (NewScript.Length == 0)) return true;
			#endregion

			Tools.WriteLine("*************** AddScript ****************** " + HelpfulName);

			try
			{
				List<string> Errors = Parse.Script(this.Root, NewScript, this.BreakOnParse, HelpfulName);
				if (Errors != null)
				{
					for (int i=0;i<Errors.Count;i++)
						this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(new Objects.Errors.ErrorException(new Objects.Errors.ErrorObject(new PeldeLia.Languages.LangText(Errors[i]),this))));
				}
			}
			catch(Exception Ex)
			{
				Tools.WriteLine(Ex);
				this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
				return false;
			}

			return true;
		}

		void RunScript() 
		{
            // Recorded before evaluation starts so Stop can find and abort this thread.
            this.RunThread = Thread.CurrentThread;
			this.MyRunning = true;
            Tools.WriteLine("*************** RUN ******************");
            try 
			{
				if (this.Root != null) 
				{
					Evaluate.RunNewBlock(this.Root, this.RootRunBlock);

					// If evaluation ends with a labelled flow still pending, no statement consumed
					// that label, so it is reported as ~ErrorLabelNotFound.
					if ((this.RootRunBlock.Flow.Label != null) && (this.RootRunBlock.Flow.Label.Length > 0))
					{
						if (this.RootRunBlock.Flow.FlowType != FlowTypes.None)
						{
							Objects.Errors.ErrorObject Err = new Objects.Errors.ErrorObject(new PeldeLia.Languages.LangText("~ErrorLabelNotFound,"+this.RootRunBlock.Flow.Label),this);
							throw new Objects.Errors.ErrorException(Err);
						}
					}
				}
			}
			catch (System.Reflection.TargetInvocationException Ex)
			{
                this.OnScriptError(new Objects.Errors.ScriptErrorEventArgs(Ex));
            }
			catch (System.Exception Ex)
			{
				// As in RunFunction, the innermost exception is the one reported.
				Tools.WriteLine("Run Script Error: " + Ex.Message);
				while (Ex.InnerException != null)
				{
					Ex = Ex.InnerException;
				}
				Objects.Errors.ScriptErrorEventArgs N = new Objects.Errors.ScriptErrorEventArgs(Ex);
				this.OnScriptError(N);
			}
			// Reached only when evaluation returns or its exception is handled; an abort bypasses
			// this.
			this.MyRunning = false;
			this.RunThread = null;
        }

		/// <summary>
		/// With true, the script starts on a new thread and this returns at once, so poll Running
		/// for progress. With false, it runs on the caller's thread and returns when evaluation
		/// ends.
		/// </summary>
		public void Run(bool Background)
		{
			if (Background == true)
			{
                Thread T = PeldeLia.HCSafeThread.Start(new PeldeLia.VEmpty( this.RunScript));
				T.Name = "Run Script";
			}
			else
			{
				this.RunScript();
			}
        }
		public void Run()
		{
			Run(false);
		}
        #region Globals

		void MyGlobal_ScriptAlert(string Message) 
		{
			if (this.ScriptAlert != null) 
				this.ScriptAlert( Message);
		}

		/// <summary>
		/// With no handler attached, confirm answers false.
		/// </summary>
		bool MyGlobal_ScriptConfirm(string Message) 
		{
			if (this.ScriptConfirm != null) 
			{
				return this.ScriptConfirm( Message);
			}

			return false;
		}

		string MyGlobal_ScriptPrompt(string Message, string DefaultValue) 
		{
			if (this.ScriptPrompt != null) 
			{
				return this.ScriptPrompt( Message, DefaultValue);
			}

			// With no handler attached, prompt answers an empty string rather than DefaultValue.
			return System.String.Empty;
		}
        #endregion

        /// <summary>
        /// Shows the parsed Root after a header line, or "[Script Empty]" before Initialise or
        /// after Clear.
        /// </summary>
        public override string ToString()
		{
			if (Root == null) 
				return "[Script Empty]";
			else
				return "[Script]\r\n" + Root.ToString();
		}
	}
}
