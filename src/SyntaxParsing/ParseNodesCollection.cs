/*
 * Holds the child ParseNodes of one parent node, offering indexing and enumeration publicly while
 * the parser appends through Add and AddRange. Each append points the added nodes'
 * ParentCollection at this collection and then calls OnNodesCollectionChanged on the parent and on
 * each ancestor reached through ParentCollection.Parent. InitializeFrom replaces the contents
 * without touching ParentCollection or sending notifications. GetLastToken follows the last child
 * downward to find the final token of a subtree.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Infragistics.SyntaxParsing
{
	#region ParseNodesCollection class
		
    /// <summary>
    /// Represents a collection of <see cref="ParseNode"/>.
    /// </summary>
    public class ParseNodesCollection : IEnumerable<ParseNode>
    {
        #region Private members

        private ParseNode parent;
        private List<ParseNode> list;

        #endregion // Private members

        #region Constructor

            #region ParseNodesCollection(ParseNode parent)



            /// <summary>
            /// Starts empty with a parent, so later appends notify that parent and its ancestors.
            /// </summary>
            internal ParseNodesCollection(ParseNode parent)
                : this(parent, null)
            {
            }
            #endregion //ParseNodesCollection(ParseNode parent)	
    
            #region ParseNodesCollection(List<ParseNode> list)



            /// <summary>
            /// Has no parent, so appends notify nobody; the given nodes are copied into a new list,
            /// so later changes to the argument do not show here.
            /// </summary>
            internal ParseNodesCollection(List<ParseNode> list)
                : this(null, list)
            {
            }
            #endregion //ParseNodesCollection(List<ParseNode> list)

            #region ParseNodesCollection(ParseNode parent, List<ParseNode> list)


            private ParseNodesCollection(ParseNode parent, List<ParseNode> list)
            {
                this.parent = parent;

                // The constructor always creates its own list, sized to the source when there is
                // one.
                this.list = new List<ParseNode>(list != null ? list.Count : 0);

                if (list != null && list.Count > 0)
                    this.list.AddRange(list);
            }

            #endregion //ParseNodesCollection(ParseNode parent, List<ParseNode> list)	

        #endregion // Constructor

        #region Methods

            #region Internal Methods

            #region InitializeFrom

        /// <summary>
        /// Replaces the current contents with list; the parent chain is not notified and the added
        /// nodes keep whatever ParentCollection they already had.
        /// </summary>
        internal void InitializeFrom(List<ParseNode> list)
        {
            if (this.list == null)
                this.list = new List<ParseNode>(list != null ? list.Count : 0);
            else
                this.list.Clear();

            // no need to set the parent of the nodes of the nodes being added, since
            // they already have their parent set
            this.list.AddRange(list);
        }

            #endregion // InitializeFrom	
            
            #region Add

            /// <summary>
            /// Adds a node to the collection (used by the Parser)
            /// </summary>
            /// <param name="node">The node to add.</param>
            internal void Add(ParseNode node)
            {
                // ParentCollection is set before the notification so the upward walk sees the
                // finished structure.
                node.ParentCollection = this;
                this.list.Add(node);
                this.OnCollectionChanged();
            }
            #endregion //Add

            #region AddRange

            /// <summary>
            /// Adds a range of nodes to the collection (used by the Parser)
            /// </summary>
            /// <param name="nodes">Nodes to add.</param>
            internal void AddRange(List<ParseNode> nodes)
            {
                // One notification covers the whole range, and it is sent even when nodes is
                // empty.
                this.list.AddRange(nodes);

                foreach (ParseNode node in nodes)
                    node.ParentCollection = this;

                this.OnCollectionChanged();
            }
            #endregion //AddRange	
    
        #endregion // Internal Methods

        #region Private Methods


            #region OnCollectionChanged

            /// <summary>
            /// Walks from the owning node up to the root, notifying each one. Example: adding to
            /// C's collection, where C sits in B's collection and B in A's, calls C, then B, then
            /// A; the walk stops at a node without a ParentCollection or whose collection has no
            /// parent.
            /// </summary>
            private void OnCollectionChanged()
            {
                ParseNode node = this.parent;

                while (node != null)
                {
                    node.OnNodesCollectionChanged();
                    node = node.ParentCollection != null ? node.ParentCollection.Parent : null;
                }
            }
            #endregion //OnCollectionChanged	
        
            #region GetLastToken


            internal static ParseTreeTokenBase GetLastToken(List<ParseNode> nodes)
            {
                ParseNode lastNode;
                return GetLastToken(nodes, out lastNode);
            }

            /// <summary>
            /// Repeatedly takes the last node of the current level and descends into its children.
            /// Example: [X, Y] where Y holds [Z] and Z has no nodes gives Z.Token with lastNode Z.
            /// A null or empty list gives null, and if a node reports HasNodes with an empty list,
            /// lastNode becomes null and so does the result.
            /// </summary>
            internal static ParseTreeTokenBase GetLastToken(List<ParseNode> nodes, out ParseNode lastNode)
            {
                lastNode = null;

                while (nodes != null)
                {
                    lastNode = nodes.Count > 0 ? nodes[nodes.Count - 1] : null;
                    nodes = lastNode != null && lastNode.HasNodes ? lastNode.Nodes.List : null;
                }

                if (lastNode == null)
                    return null;
 
                return lastNode.Token;
            }

            #endregion //GetLastToken	
    
        #endregion // Private Methods

        #endregion // Methods

        #region Properties

        #region Public Properties

            #region Item

        /// <summary>
        /// Gets a value by its index
        /// </summary>
        /// <param name="index">Value's index</param>
        /// <returns>Value.</returns>
        public ParseNode this[int index]
        {
            get { return this.list[index]; }
        }

            #endregion // Item	
    
            #region Count

        /// <summary>
        /// Gets the number of values in the collection
        /// </summary>
        public int Count { get { return this.list.Count; } }

            #endregion // Count	
    
        #endregion // Public Properties

        #region Internal Properties

            #region List

        /// <summary>
        /// Returns the <see cref="List"/> implementation of the collection.
        /// </summary>
        internal List<ParseNode> List { get { return this.list; } }

            #endregion // List	

            #region ListRef

        /// <summary>
        /// Same live list as List, not a copy; changes made through either bypass ParentCollection
        /// updates and notifications.
        /// </summary>
        internal List<ParseNode> ListRef
        {
            get { return this.list; }
        }

            #endregion // ListRef	

            #region Parent

        internal ParseNode Parent
        {
            get { return this.parent; }
        }

            #endregion // Parent	
    
        #endregion // Internal Properties

        #endregion // Properties

        #region Base class overrides

            #region ToString

        /// <summary>
        /// Returns a System.String that represents the current System.Object.
        /// </summary>
        /// <returns>A System.String that represents the current System.Object.</returns>
        public override string ToString()
        {
            return string.Format("Count = {0}", this.Count);
        }

            #endregion // ToString

        #endregion // Base class overrides

        #region IEnumerable<ParseNode> Members

            /// <summary>
            /// Enumerates the live list, so an Add or AddRange during enumeration makes List's
            /// enumerator throw InvalidOperationException.
            /// </summary>
            IEnumerator<ParseNode> IEnumerable<ParseNode>.GetEnumerator()
            {
                return this.list.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.list.GetEnumerator();
            }

        #endregion
    }
	#endregion ParseNodesCollection class
}
