using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A placed piece made of one or more Blocks that always move with one Root together.
/// </summary>
public class MultiBlock : MonoBehaviour
{
    public List<Block> Blocks = new List<Block>();
    public Root Root;
    public bool IsGrounded;
    public ToolType ItemType;
    public Guid GUID = Guid.Empty;
    public Connection Connection;
    public GameObject EffectPrefab;
    public AudioClip DeleteSound;
    public AudioClip PlaceSound;

    void Awake()
    {
        // Keeps a loaded id and only generates one for a fresh piece, as Root does.
        if (GUID == Guid.Empty)
        {
            GUID = Guid.NewGuid();
        }
    }

    public void SetRoot(Root root)
    {
        Root = root;
        foreach (var block in Blocks)
        {
            block.Root = root;
        }
    }

    public void SetGrounded(bool isGrounded)
    {
        IsGrounded = isGrounded;
        foreach (var block in Blocks)
        {
            block.IsGrounded = isGrounded;
        }
    }
}
