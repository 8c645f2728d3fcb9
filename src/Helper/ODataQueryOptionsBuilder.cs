/*
 * Pulls simple equality filters out of a parsed OData $filter tree into a name-to-value
 * dictionary. TryNodeValue recurses through casts and non-equality binary operators, and records
 * each property-equals-constant comparison it reaches. Unwrap strips the casts the parser puts
 * around operands.
 */
using System.Collections.Generic;
using Microsoft.OData.UriParser;

namespace Jalredex.TicketingSystem.API.Helper
{
    /// <summary>
    /// Reads values out of OData query options.
    /// </summary>
    public static class ODataQueryOptionsBuilder
    {
        /// <summary>
        /// Walks a $filter expression and puts each "Property eq constant" pair into the dictionary.
        /// </summary>
        public static void TryNodeValue(SingleValueNode node, IDictionary<string, object> values)
        {
            if (node is ConvertNode convertNode)
            {
                TryNodeValue(convertNode.Source, values);
            }
            else if (node is BinaryOperatorNode binaryNode)
            {
                if (binaryNode.OperatorKind == BinaryOperatorKind.Equal)
                {
                    // Either operand order works, so "Status eq 1" and "1 eq Status" both give
                    // Status → 1. Comparing two properties or two constants adds nothing. A
                    // repeated property keeps the last value, so "A eq 1 or A eq 2" gives A → 2.
                    var property = Unwrap(binaryNode.Left) as SingleValuePropertyAccessNode ?? Unwrap(binaryNode.Right) as SingleValuePropertyAccessNode;
                    var constant = Unwrap(binaryNode.Right) as ConstantNode ?? Unwrap(binaryNode.Left) as ConstantNode;
                    if (property != null && constant != null)
                    {
                        values[property.Property.Name] = constant.Value;
                    }
                }
                else
                {
                    // Any other operator (and, or, gt, …) only recurses. "A eq 1 and B gt 2" gives
                    // just A → 1. Other node kinds, such as function calls or not, are skipped.
                    TryNodeValue(binaryNode.Left, values);
                    TryNodeValue(binaryNode.Right, values);
                }
            }
        }

        private static SingleValueNode Unwrap(SingleValueNode node)
        {
            return node is ConvertNode convertNode ? Unwrap(convertNode.Source) : node;
        }
    }
}
