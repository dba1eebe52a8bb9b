/*
 * Runs a small line-based script language held in three inspector strings, where each line is
 * split on commas, field 1 names a command and later fields are its arguments. The program counter
 * is kept in User data under key "l", so commands advance or jump by writing that key and
 * routine() reads it back before each step. Start registers the commands and operators, runs
 * startProgram once, then loads updateProgram, which Update reruns every frame. OnClick runs
 * clickUpdateProgram once and then reloads updateProgram.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using VelriNex;

public class MiniMonoBehaviour : MonoBehaviour {
    delegate void Command();
    delegate void Operator();

	[Multiline(5)]
	public string startProgram;
	[Multiline(5)]
	public string updateProgram;
	[Multiline(5)]
	public string clickUpdateProgram;

	Dictionary<string, Command> map;
	Dictionary<string, Operator> op;

	/// <summary>
	/// Indexed as token[line][field]; the interpreter never reads field 0, so a line has the form
	/// "label,CMD,arg,arg…".
	/// </summary>
	public string[][] token;

	/// <summary>
	/// Local copy of the counter, reloaded from User data each step; every command reads its
	/// arguments from token[l].
	/// </summary>
	int l = 0;
	bool isExit = true;

	string leftS = string.Empty;
	string rightS = string.Empty;

	int leftI;
	int rightI;

	double leftD;
	double rightD;

	bool isInt;
	bool isDouble;

	Text uitext;
	Image uiimage;
	GameObject target;

	/// <summary>
	/// Caps a single run at 1024 steps, so a script that loops back with GOTO or IF still returns
	/// within the frame.
	/// </summary>
	int loopcnt;

    static Dictionary<string, int> cc;

	/// <summary>
	/// Replaces the loaded token table, so updateProgram has to be lexed again before the next
	/// Update.
	/// </summary>
	void OnClick() {
		Lexer(clickUpdateProgram);
		routine();
		Lexer(updateProgram);
    }

	void Start() {
		if (!App.isInit) App.Init();
		map = new Dictionary<string, Command>();
		op = new Dictionary<string, Operator>();
		uitext = GetComponent<Text>();
		uiimage = GetComponent<Image>();
		target = gameObject;

		// Registered so that a line with an empty field 1 just moves on to the next line.
		map.Add(string.Empty, C01_NONE);

		map.Add("VAR", C02_VAR);
		map.Add("IF", C03_IF);
		map.Add("EXIT", C04_EXIT);
		map.Add("ARY", C05_ARY);
		map.Add("GOTO", C06_GOTO);
		map.Add("CALC", C07_CALC);
		map.Add("LOG", C08_LOG);
		map.Add("UI_TEXT", C09_UI_TEXT);
		map.Add("UI_IMAGE", C10_UI_IMAGE);
		map.Add("COLOR", C11_COLOR);
		map.Add("POS", C12_POS);
		map.Add("ROT", C13_ROT);
		map.Add("SCALE", C14_SCALE);
		map.Add("FIND", C15_FIND);
		map.Add("FINDDEEP", C16_FINDDEEP);
		map.Add("SELF", C17_SELF);
		map.Add("GET", C18_GETTER);
		map.Add("RND", C19_RND);
		map.Add("TEXT", C20_TEXT);
		map.Add("DESTROY", C21_DESTROY);
		map.Add("CREATE", C22_CREATE);

		op.Add("+", OP01_ADD);
		op.Add("*", OP02_MUL);
		op.Add("%", OP03_MOD);
		op.Add("=", OP04_EQL);
		op.Add(">", OP05_GT);
		op.Add("<", OP06_LT);
		op.Add(">=", OP07_GTE);
		op.Add("<=", OP08_LTE);
		op.Add("&", OP09_AND);
		op.Add("|", OP10_OR);

		Lexer(startProgram);
		routine();
		Lexer(updateProgram);
    }

	/// <summary>
	/// Carriage returns are removed so that CRLF text splits into the same fields as LF text.
	/// </summary>
	void Lexer(string source) {
		string[] p = source.Replace("\r", string.Empty).Split('\n');
		token = new string[p.Length][];
		for (int i = 0; i < p.Length; i++) {
			string[] ret = p[i].Split(',');
			token[i] = ret;
		}
    }

	void routine() {
		isExit = true;
		User.SetData("l", 0);

		loopcnt = 0;
		while (isExit) {
			User.GetData("l", out l);
			loopcnt++;
			if (l < 0 || l >= token.GetLength(0) || loopcnt > 1024) {
				break;
			}
			Debug.Log(token[l][1]);
            // A command name that was not registered in Start throws KeyNotFoundException here.
            map[token[l][1]]();
		}
    }

	void Update() {
		routine();
    }

	/// <summary>
	/// Resolves an argument: the value of a stored variable with that name if one exists, otherwise
	/// the parsed literal; a literal that fails to parse yields 0.
	/// </summary>
	void RetData(string key, out int val) {
		if (User.IsUserData(key)) {
			User.GetData(key, out val);
		}
		else {
			int.TryParse(key, out val);
		}
	}

	void RetData(string key, out decimal val) {
		if (User.IsUserData(key)) {
			User.GetData(key, out val);
		}
		else {
			decimal.TryParse(key, out val);
		}
	}

	void RetData(string key, out string val) {
		if (User.IsUserData(key)) {
			User.GetData(key, out val);
		}
		else {
			val = key;
		}
	}

	/// <summary>
	/// Arrays are recognised by the "_MAX" entry that ARY writes.
	/// </summary>
	bool IsArray(string key) {
		return User.IsUserData(key + "_MAX");
	}

	void C01_NONE() {
		User.SetData("l", l + 1);
	}

	void C02_VAR() {
		User.SetData(token[l][2], token[l][3]);
		User.SetData("l", l + 1);
	}
	void C03_IF() {
		bool flg = false;
		int targetL = 0;
		User.GetData(token[l][2], out flg);
		if (flg) {
			RetData(token[l][3], out targetL);
			User.SetData("l", targetL + 1);
		}
		else {
			RetData(token[l][4], out targetL);
			User.SetData("l", targetL + 1);
		}
	}

	void C04_EXIT() {
		isExit = false;
	}

	/// <summary>
	/// Example: "a,ARY,xs,1,2,3" has 6 fields, so it stores xs_MAX=3 and xs_0..xs_2 = "1","2","3".
	/// </summary>
	void C05_ARY() {
		int max = token[l].Length - 3;
		User.SetData(token[l][2] + "_MAX", max);
		for (int i = 0; i < max; i++) {
			User.SetData(token[l][2] + "_" + i, token[l][3 + i]);
		}
		User.SetData("l", l + 1);
	}

	/// <summary>
	/// A non-empty field 3 also assigns field 4 to that variable before the jump; field 3 must be
	/// present even when it is empty.
	/// </summary>
	void C06_GOTO() {
		int targetL = 0;
		RetData(token[l][2], out targetL);
		if (token[l][3] != string.Empty) {
			User.SetData(token[l][3], token[l][4]);
		}
		User.SetData("l", targetL + 1);
	}

	void C08_LOG() {
		string value;
		RetData(token[l][2], out value);
		Debug.Log(value);
		User.SetData("l", l + 1);
    }

	void C09_UI_TEXT() {
		if (uitext) {
			uitext.text = token[l][2];
		}
		User.SetData("l", l + 1);
    }

	void C10_UI_IMAGE() {
		if (uiimage) {
			uiimage.sprite = Resources.Load<Sprite>(token[l][2]);
		}
		User.SetData("l", l + 1);
    }

	/// <summary>
	/// When the target has both components, only the Text is coloured.
	/// </summary>
	void C11_COLOR() {
		float r = float.Parse(token[l][2]);
		float g = float.Parse(token[l][3]);
		float b = float.Parse(token[l][4]);
		float a = float.Parse(token[l][5]);
		if (uitext) {
			uitext.color = new Color(r, g, b, a);
		}
		else if (uiimage) {
			uiimage.color = new Color(r, g, b, a);
		}
		User.SetData("l", l + 1);
	}

	void C12_POS() {
		float px = float.Parse(token[l][2]);
		float py = float.Parse(token[l][3]);
		float pz = float.Parse(token[l][4]);
		target.transform.position = new Vector3(px, py, pz);
		User.SetData("l", l + 1);
	}

	/// <summary>
	/// Rotate is relative, so inside updateProgram it accumulates every frame, whereas POS and
	/// SCALE assign absolute values.
	/// </summary>
	void C13_ROT() {
		float rx = float.Parse(token[l][2]);
		float ry = float.Parse(token[l][3]);
		float rz = float.Parse(token[l][4]);
		target.transform.Rotate(new Vector3(rx, ry, rz));
		User.SetData("l", l + 1);
	}

	void C14_SCALE() {
		float sx = float.Parse(token[l][2]);
		float sy = float.Parse(token[l][3]);
		float sz = float.Parse(token[l][4]);
		target.transform.localScale = new Vector3(sx, sy, sz);
		User.SetData("l", l + 1);
	}

	/// <summary>
	/// Every later POS, ROT, SCALE, UI and CREATE command acts on the new target until SELF
	/// switches back.
	/// </summary>
	void C15_FIND() {
		target = GameObject.Find(token[l][2]);
		uitext = target.GetComponent<Text>();
		uiimage = target.GetComponent<Image>();
		User.SetData("l", l + 1);
	}

	void C16_FINDDEEP() {
		target = target.FindDeep(token[l][2], false);
		uitext = target.GetComponent<Text>();
		uiimage = target.GetComponent<Image>();
		User.SetData("l", l + 1);
	}

	void C17_SELF() {
		target = gameObject;
		uitext = target.GetComponent<Text>();
		uiimage = target.GetComponent<Image>();
		User.SetData("l", l + 1);
	}

	void C18_GETTER() {
		switch (token[l][3]) {
			case "UITEXT":
				User.SetData(token[l][2], uitext.text);
				break;
			case "SCENE":
				User.SetData(token[l][2], App.sceneName);
				break;
		}
		User.SetData("l", l + 1);
	}

	/// <summary>
	/// Unity's integer Random.Range excludes max, so min 1 and max 7 yields 1 through 6.
	/// </summary>
	void C19_RND() {
		int min = int.Parse(token[l][3]);
		int max = int.Parse(token[l][4]);
		User.SetData(token[l][2], UnityEngine.Random.Range(min, max));
		User.SetData("l", l + 1);
	}

	void C20_TEXT() {
		User.SetData(token[l][2], Resources.Load<TextAsset>(token[l][3]));
		User.SetData("l", l + 1);
	}

	void C21_DESTROY() {
		Destroy(target);
		User.SetData("l", l + 1);
	}

	void C22_CREATE() {
		target = Util.CreateGameObject(token[l][2], token[l][3], target.transform);
		uitext = target.GetComponent<Text>();
		uiimage = target.GetComponent<Image>();
		User.SetData("l", l + 1);
	}

	/// <summary>
	/// Line form is "label,CALC,dest,left,op,right"; the fields are reset first because the
	/// operators read these shared fields and not their own arguments.
	/// </summary>
	void C07_CALC() {
		leftS = string.Empty;
		rightS = string.Empty;
		leftI = 0;
		rightI = 0;
		isInt = false;
		leftD = 0;
		rightD = 0;
		isDouble = false;
		RetData(token[l][3], out leftS);
		RetData(token[l][5], out rightS);

		isInt = int.TryParse(leftS, out leftI) && int.TryParse(rightS, out rightI);
		// Any value that parses as int also parses as double, so operators that test isDouble
		// first store "2 + 3" as the double 5.0.
		isDouble = double.TryParse(leftS, out leftD) && double.TryParse(rightS, out rightD);

		op[token[l][4]].Invoke();

		User.SetData("l", l + 1);
	}

	void OP01_ADD() {
		if (isDouble) {
			User.SetData(token[l][2], leftD + rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI + rightI);
		}
		else {
			User.SetData(token[l][2], leftS + rightS);
		}
	}
	void OP02_MUL() {
		if (isDouble) {
			User.SetData(token[l][2], leftD * rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI * rightI);
		}
	}
	/// <summary>
	/// If either side is not an integer, nothing is stored and dest keeps its earlier value.
	/// </summary>
	void OP03_MOD() {
		if (isInt) {
			User.SetData(token[l][2], leftI % rightI);
		}
	}
	/// <summary>
	/// Compares the texts, so "1" and "1.0" are not equal.
	/// </summary>
	void OP04_EQL() {
		User.SetData(token[l][2], leftS == rightS);
	}
	void OP05_GT() {
		if (isDouble) {
			User.SetData(token[l][2], leftD > rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI > rightI);
		}
	}
	void OP06_LT() {
		if (isDouble) {
			User.SetData(token[l][2], leftD < rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI < rightI);
		}
	}
	void OP07_GTE() {
		if (isDouble) {
			User.SetData(token[l][2], leftD >= rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI >= rightI);
		}
	}
	void OP08_LTE() {
		if (isDouble) {
			User.SetData(token[l][2], leftD <= rightD);
		}
		else if (isInt) {
			User.SetData(token[l][2], leftI <= rightI);
		}
	}

	/// <summary>
	/// Integers combine bitwise (6 &amp; 3 gives 2); any other values count as true only when their
	/// text is exactly "True".
	/// </summary>
	void OP09_AND() {
		if (isInt) {
			User.SetData(token[l][2], leftI & rightI);
		}
		else {
            User.SetData(token[l][2], leftS == "True" && rightS == "True");
		}
	}

	void OP10_OR() {
		if (isInt) {
			User.SetData(token[l][2], leftI | rightI);
		}
		else {
            User.SetData(token[l][2], leftS == "True" || rightS == "True");
		}
	}
}
