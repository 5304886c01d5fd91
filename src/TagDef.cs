/*
 * Tag names; Unity strips "EditorOnly"-tagged objects from player builds.
 */
using UnityEngine;

public class TagDef {
    public const string TAG_EDITOR_ONLY = "EditorOnly";
	public const string TAG_DYNAMIC_ATTACH = "DynamicAttach";
}
