/*
 * Keeps one rigid structure's blocks in a grid keyed by integer cell; Put fills the grid and the
 * Delete methods empty it. After each removal, every occupied neighbour cell is flood-filled. A
 * filled region that fails the split rule in ProcessPoint moves to a fresh Root with its own
 * Rigidbody. Mass is block count times a constant, and centres of mass are reset at once and again
 * two physics steps later. The _selected list is scratch state shared by the fill, the split check
 * and Separate.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using RotaryHeart.Lib.SerializableDictionary;


public class Root : MonoBehaviour
{
	[Serializable]
	public class PointBlockDictionary : SerializableDictionaryBase <Point, Block>
	{
	}
	
	/// <summary>
	/// These are set on the Root that owns the bearing joint: the split check keeps whichever part
	/// holds them, and deleting them destroys this object's ConfigurableJoint.
	/// </summary>
	public Block BlockAttachedToBearing;
	public MultiBlock MultiblockAttachedToBearing;
	
	/// <summary>
	/// Awake replaces this only while it is still Guid.Empty, so a value assigned earlier is kept.
	/// </summary>
	public Guid GUID = Guid.Empty;
		
	/// <summary>
	/// Maps each occupied cell (this root's local position divided by the block size, floored) to
	/// its block; each block also records its cell in PointInRoot.
	/// </summary>
	[SerializeField]
	private PointBlockDictionary _matrix = new PointBlockDictionary();
	
	/// <summary>
	/// Returns the live dictionary rather than a copy, so a caller's edits change split checks and
	/// the mass.
	/// </summary>
	public PointBlockDictionary GetMatrix()
	{
		return _matrix;
	}
	
	void Awake()
	{
		if (GUID == Guid.Empty)
		{
			GUID = Guid.NewGuid();
		}
	}
	
	/// <summary>
	/// Unlike the multiblock overload, this does no occupancy check before adding the cell.
	/// </summary>
	public void Put(Block block)
	{
		Point newPoint = CalculatePoint(block.transform);
		Debug.Log("matrix add " + newPoint);
		_matrix.Add(newPoint, block);
		block.PointInRoot = newPoint;
		RecalculateMass();
	}
	
	public Block GetBlockFromMultiBlock(Vector3 position, Vector3 normal)
	{
		// Steps 0.05 units back along the normal from a hit point, so the cell is the one behind
		// the face. With block size 1 and an unscaled root, a hit at local x = 1.0 with normal +x
		// samples 0.95, which is cell 0 and not cell 1.
		var newPosition = position - normal*0.05f;
		var point = CalculatePoint(transform, newPosition);
		if (_matrix.ContainsKey(point))
		{	
			if (_matrix[point].IsNormalBlocked(normal))
			{
				return null;
			}
			return _matrix[point];
		}
		
		return null;
	}
	
	/// <summary>
	/// All or nothing: the first pass destroys the whole multiblock if any of its cells is taken,
	/// so no partial multiblock enters the grid. Only the second pass adds cells, and mass is
	/// recalculated once at the end.
	/// </summary>
	public void Put (MultiBlock multiblock)
	{
		for (var i = 0; i < multiblock.Blocks.Count; ++i)
		{
			
			Point newPoint = CalculatePoint(multiblock.Blocks[i].transform);
			if (_matrix.ContainsKey(newPoint))
			{
				Destroy(multiblock.gameObject);
				Debug.Log("destroy instead of put");
				return;
			}
			
		}
		 
		for (var i = 0; i < multiblock.Blocks.Count; ++i)
		{
			
			Point newPoint = CalculatePoint(multiblock.Blocks[i].transform);
			Debug.Log("matrix add " + newPoint);
			_matrix.Add(newPoint, multiblock.Blocks[i]);
			multiblock.Blocks[i].PointInRoot = newPoint;
		}
		

		RecalculateMass();
	}
	
	/// <summary>
	/// Runs only when a Rigidbody exists; for example, 5 blocks with a BlockMass of 2 give a mass
	/// of 10.
	/// </summary>
	private void RecalculateMass()
	{
		var rigidbody = GetComponent<Rigidbody>();
		if (rigidbody != null)
		{
			rigidbody.mass = _matrix.Count * Consts.BlockMass;
		}
	}
	
	/// <summary>
	/// Flooring, not truncation, keeps negative coordinates in the right cell: local x = -0.5 with
	/// block size 1 gives cell -1, not 0.
	/// </summary>
	private Point CalculatePoint(Transform block)
	{
		var position = transform.InverseTransformPoint(block.position); 
		var point = new Point(
			(int) Mathf.Floor(position.x / Consts.BlockSize),
			(int) Mathf.Floor(position.y / Consts.BlockSize),
			(int) Mathf.Floor(position.z / Consts.BlockSize)
		);
		
		return point;
	}
	
	/// <summary>
	/// Same math as the private overload, but the frame comes from the given transform, which hides
	/// the component's own transform inside this method.
	/// </summary>
	public Point CalculatePoint(Transform transform, Vector3 position)
	{
		position = transform.InverseTransformPoint(position); 
		var point = new Point(
			(int) Mathf.Floor(position.x / Consts.BlockSize),
			(int) Mathf.Floor(position.y / Consts.BlockSize),
			(int) Mathf.Floor(position.z / Consts.BlockSize)
		);
		
		return point;
	}
	
	/// <summary>
	/// Clears the bearing references on the Root that owns the joint, then destroys only the joint
	/// component.
	/// </summary>
	void DeleteJoint(ConfigurableJoint joint)
	{
		if (joint != null)
		{
			var root = joint.gameObject.GetComponent<Root>();
			root.BlockAttachedToBearing = null;
			root.MultiblockAttachedToBearing = null;
			Destroy (joint);
		}
	}
	
	void DeleteJoints (Block block)
	{
		DeleteJoint(block.BackBearingJoint);
		DeleteJoint(block.ForwardBearingJoint);
		DeleteJoint(block.LeftBearingJoint);
		DeleteJoint(block.RightBearingJoint);
		DeleteJoint(block.UpBearingJoint);
		DeleteJoint(block.DownBearingJoint);
	}
	
	/// <summary>
	/// Order matters here. Joints and bearing state are cleared while the block is still in the
	/// grid. The cell is removed before the neighbours are checked, so the fill cannot pass through
	/// it. Mass is recomputed only after any pieces have split away.
	/// </summary>
	public void Delete(Point point)
	{
		DeleteJoints(_matrix[point]);
		if (_matrix[point] == BlockAttachedToBearing)
		{
			BlockAttachedToBearing = null;
			var joint = this.gameObject.GetComponent<ConfigurableJoint>();
			if (joint)
			{
				Destroy (joint);
			}
		}
		
		_matrix.Remove(point);
		
		// Each face neighbour is checked in turn; a neighbour already moved away by an earlier
		// Separate is no longer in the grid and is skipped.
		ProcessPoint(new Point(point.X - 1, point.Y, point.Z));
		ProcessPoint(new Point(point.X + 1, point.Y, point.Z));
		ProcessPoint(new Point(point.X, point.Y - 1, point.Z));
		ProcessPoint(new Point(point.X, point.Y + 1, point.Z));
		ProcessPoint(new Point(point.X, point.Y, point.Z - 1));
		ProcessPoint(new Point(point.X, point.Y, point.Z + 1));
		
		if (_matrix.Count == 0)
		{
			if (!this.tag.Equals("Terrain"))
				Destroy(this.gameObject);
		}
		else
		{
			RecalculateMass(); 
			
			var rigidbody = this.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				rigidbody.ResetCenterOfMass();
				rigidbody.ResetInertiaTensor();
				StartCoroutine(ResetCenterOfMass(rigidbody));
			}
			
		}
	}
	
	/// <summary>
	/// Finds the block's cell by a linear search over values; a block not in this grid is only
	/// logged.
	/// </summary>
	public void Delete(Block block)
	{
	
		if (_matrix.ContainsValue(block))
		{
			var kvp = _matrix.FirstOrDefault(p => p.Value == block); 
			Debug.Log("delete: " + kvp.Key);
			Delete(kvp.Key);
		} else
		{
			Debug.Log("BLOCK NOT FOUND!!!");
		}
	}
	
	public void DeleteMultiblock(Point[] points)
	{
		// The blocks are collected before anything is removed, because splits inside the loop can
		// move blocks to other roots.
		var blocks = new List<Block>();
		foreach (var point in points)
		{
			blocks.Add(_matrix[point]);
		}
		
		foreach (var point in points)
		{
			Debug.Log("del point: " + point);
			if (!_matrix.ContainsKey(point))
			{
				Debug.Log("skipped");
				continue;
			}
			
			DeleteJoints(_matrix[point]);
			// Only the multiblock attachment is cleared on this path; the single-block attachment
			// is handled in Delete(Point).
			if(_matrix[point].MultiBlock && _matrix[point].MultiBlock == MultiblockAttachedToBearing) 
			{
				MultiblockAttachedToBearing = null;
				var joint = this.gameObject.GetComponent<ConfigurableJoint>();
				if (joint)
				{
					Destroy (joint);
				}
			}
			
			_matrix.Remove(point);
			
			var left = new Point(point.X - 1, point.Y, point.Z);
			// Neighbours inside the deleted set are skipped, so the multiblock's own cells never
			// start a fill.
			if (!points.Contains(left))
			{
				ProcessPoint(left);
			}
			
			var right = new Point(point.X + 1, point.Y, point.Z);
			if (!points.Contains(right))
			{
				ProcessPoint(right);
			}
			
			var down = new Point(point.X, point.Y - 1, point.Z);
			if (!points.Contains(down))
			{
				ProcessPoint(down);
			}
			
			var up = new Point(point.X, point.Y + 1, point.Z);
			if (!points.Contains(up))
			{
				ProcessPoint(up);
			}
			
			var back = new Point(point.X, point.Y, point.Z - 1);
			if (!points.Contains(back))
			{
				ProcessPoint(back);
			}
			
			var forward = new Point(point.X, point.Y, point.Z + 1);
			if (!points.Contains(forward))
			{
				ProcessPoint(forward);
			}
		}
		
		// Asks each saved block's current Root to delete it, which reaches blocks that Separate
		// moved elsewhere; a block that is already destroyed tests false and is skipped.
		for (var j = blocks.Count - 1; j >= 0; --j )
		{
			
			Debug.Log("del block of multiblock after separation");
			var block = blocks[j];
			if(block)
			{
				Debug.Log("block exists, delete");
				block.Root.Delete(block);
			} else
			{
				Debug.Log("block doesnt exist");
			}
		}
		
		if (_matrix.Count == 0)
		{
			if (!this.tag.Equals("Terrain"))
				Destroy(this.gameObject);
		}
		else
		{
			RecalculateMass();

			var rigidbody = this.GetComponent<Rigidbody>();
			if (rigidbody != null)
			{
				rigidbody.ResetCenterOfMass();
				rigidbody.ResetInertiaTensor();
				StartCoroutine(ResetCenterOfMass(rigidbody));
			}
			
		}
	}
	
	public void DeleteMultiblock(MultiBlock multiblock)
	{
		var blocks = multiblock.Blocks;
		// Uses each block's stored PointInRoot rather than recomputing it from transforms.
		var points = blocks.Select(b => b.PointInRoot);
		
		DeleteMultiblock(points.ToArray());
	}


	private void ProcessPoint(Point point)
	{
		if (_matrix.ContainsKey(point))
		{
			
			SelectRec(point);
			Debug.Log("seleted: " + _selected.Count + " of " + _matrix.Count);
			// A non-terrain body splits only when the fill misses some cells and the part holding
			// the bearing's multiblock or block stays behind.
			if (!this.tag.Equals("Terrain") && _selected.Count < _matrix.Count)
			{
				if(MultiblockAttachedToBearing || BlockAttachedToBearing)
				{
					// FindIndex returns -1 when no selected cell holds the attached multiblock or
					// block. With 10 cells, a fill that selects 3 cells without the bearing block
					// splits those 3 off.
					if( _selected.FindIndex (
						p => (MultiblockAttachedToBearing && _matrix[p].MultiBlock == MultiblockAttachedToBearing) || (BlockAttachedToBearing && _matrix[p] == BlockAttachedToBearing)
					) == -1) 
					{
						Separate();
					}
				} else
				{
					Separate();
				}
			} else if(this.tag.Equals("Terrain") && _selected.FindIndex(p => _matrix[p].IsGrounded) == -1)
			{
				Separate();
			}
			
			// Cleared here so the next neighbour starts a fresh fill; Separate has already removed
			// the moved cells from the grid.
			_selected.Clear();
		}
	}
	
	/// <summary>
	/// Moves every selected cell to a new Root at this root's pose, so local cell coordinates carry
	/// over. Each block, or its whole multiblock, is reparented, and joints on moved blocks are
	/// reconnected to the new Rigidbody.
	/// </summary>
	private void Separate()
	{
		Debug.Log ("separate");
		var newObject = new GameObject("object");
		var newRoot = newObject.AddComponent<Root>();
		var body = newObject.AddComponent<Rigidbody>();
		

		// The pose is set before any Put, since Put computes cells from positions relative to the
		// new root; the Rigidbody already exists, so those Puts also set its mass.
		newObject.transform.position = this.transform.position;
		newObject.transform.rotation = this.transform.rotation;

		
		foreach (var point in _selected)
		{
			newRoot.Put(_matrix[point]);
			_matrix[point].Root = newRoot;
			if (_matrix[point].MultiBlock != null)
			{
				_matrix[point].MultiBlock.transform.parent = newObject.transform;
				_matrix[point].MultiBlock.Root = newRoot;
			} else
			{
				_matrix[point].transform.parent = newObject.transform;
			}
			
			var block = _matrix[point];
			SetBodyIfJointNotNull(block.BackBearingJoint, body);
			SetBodyIfJointNotNull(block.ForwardBearingJoint, body);
			SetBodyIfJointNotNull(block.LeftBearingJoint, body);
			SetBodyIfJointNotNull(block.RightBearingJoint, body);
			SetBodyIfJointNotNull(block.UpBearingJoint, body);
			SetBodyIfJointNotNull(block.DownBearingJoint, body);
			
			
			
			// The loop walks _selected, not the dictionary, so removing cells here does not
			// disturb its enumeration.
			_matrix.Remove(point);
		}

		body.ResetCenterOfMass();
		body.ResetInertiaTensor();

		StartCoroutine(ResetCenterOfMass(body));
		
		var rigidbody = GetComponent<Rigidbody>();
		if (rigidbody != null)
		{
			StartCoroutine(ResetCenterOfMass(rigidbody));
		}
	}
	
	/// <summary>
	/// Waits two physics steps, then recomputes the centre of mass and inertia tensor from the
	/// colliders as they are at that time.
	/// </summary>
	IEnumerator ResetCenterOfMass(Rigidbody rigid) {
		yield return new WaitForFixedUpdate ();
		yield return new WaitForFixedUpdate ();
		rigid.ResetCenterOfMass ();
		rigid.ResetInertiaTensor ();
	}
	
	void SetBodyIfJointNotNull(ConfigurableJoint joint, Rigidbody body)
	{
		if (joint != null)
		{
			joint.connectedBody = body;
		}
	}
	
	/// <summary>
	/// Scratch list for a single flood fill; List.Contains makes each visit linear in the size of
	/// the selection.
	/// </summary>
	private List <Point> _selected = new List <Point>();
	
	/// <summary>
	/// Depth-first fill over occupied cells. A standalone block spreads to all six face neighbours,
	/// while a multiblock member spreads only along the faces its Connects flags allow. Each face
	/// direction is turned into this root's local axes first, and recursion depth grows with the
	/// size of the region.
	/// </summary>
	private void SelectRec(Point point)
	{
		if (_matrix.ContainsKey(point) && !_selected.Contains(point))
		{
			_selected.Add(point);
			var block = _matrix[point];
			var multiblock = block.MultiBlock;
			
			if (multiblock == null)
			{
				SelectRec(new Point(point.X - 1, point.Y, point.Z));
				SelectRec(new Point(point.X + 1, point.Y, point.Z));
				SelectRec(new Point(point.X, point.Y - 1, point.Z));
				SelectRec(new Point(point.X, point.Y + 1, point.Z));
				SelectRec(new Point(point.X, point.Y, point.Z - 1));
				SelectRec(new Point(point.X, point.Y, point.Z + 1));
			} else 
			{
				
				if (block.ConnectsForward)
				{
					var vector = transform.InverseTransformVector(block.transform.forward);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				if (block.ConnectsBack)
				{
					var vector = transform.InverseTransformVector(-block.transform.forward);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				if (block.ConnectsUp)
				{
					var vector = transform.InverseTransformVector(block.transform.up);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				if (block.ConnectsDown)
				{
					var vector = transform.InverseTransformVector(-block.transform.up);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				if (block.ConnectsRight)
				{
					var vector = transform.InverseTransformVector(block.transform.right);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				if (block.ConnectsLeft)
				{
					var vector = transform.InverseTransformVector(-block.transform.right);
					var newPoint = PointFromLocalVector(point, vector);
					SelectRec(newPoint);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Rounds each axis of base plus direction, so a slightly rotated vector still lands on one
	/// cell: (2,0,0) with (0.9999, 0, -0.0001) gives (3,0,0).
	/// </summary>
	private Point PointFromLocalVector(Point basePoint, Vector3 vector)
	{
		var point = new Point (
				(int) Mathf.Round(basePoint.X + vector.x),
				(int) Mathf.Round(basePoint.Y + vector.y),
				(int) Mathf.Round(basePoint.Z + vector.z)
			);
			
		return point;
	}
	
}
